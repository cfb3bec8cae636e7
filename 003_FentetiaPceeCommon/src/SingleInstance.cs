using System.IO.Pipes;
using System.IO;
using System.Diagnostics;
using System;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// An implementation of a single instance controller
    /// </summary>
    public class SingleInstance : IDisposable
    {
        private readonly string uniqueInstanceName;
        private NamedPipeServerStream pipeServer;

        /// <summary>
        /// Creates a single instance controller
        /// </summary>
        /// <param name="uniqueInstanceName">The name for this instance</param>
        /// <param name="allowMultipleSessions">Whether multiple sessions are allowed</param>
        public SingleInstance(string uniqueInstanceName, bool allowMultipleSessions)
        {
            if (string.IsNullOrEmpty(uniqueInstanceName))
                throw new ArgumentException(uniqueInstanceName);

            this.uniqueInstanceName = string.Format("SingleInstance_{0}", uniqueInstanceName);
            // Appending the session id gives each Windows session its own pipe, so one copy may
            // run per session instead of one per machine.
            if (allowMultipleSessions)
                this.uniqueInstanceName += string.Format("-{0}", Process.GetCurrentProcess().SessionId);

            try
            {
                // Only one server instance may own this name, so a second process fails here with
                // IOException or UnauthorizedAccessException; the swallowed failure leaves
                // pipeServer null, which is what IsFirstInstance reports. Asynchronous is required
                // by BeginWaitForConnection.
                pipeServer = new NamedPipeServerStream(this.uniqueInstanceName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Returns whether this instance is the first instance
        /// </summary>
        public bool IsFirstInstance
        {
            get { return pipeServer != null; }
        }

        /// <summary>
        /// Sends arguments to the first instance
        /// </summary>
        /// <param name="arguments">The command-line arguments of this instance</param>
        public void SendArgumentsToFirstInstance(string[] arguments)
        {
            using (NamedPipeClientStream theClient = new NamedPipeClientStream(".", uniqueInstanceName, PipeDirection.Out))
                try
                {
                    // Connect waits up to five seconds for the first instance to wait for a
                    // connection; when it has gone, the arguments are dropped.
                    theClient.Connect(5000);
                    BinaryWriter bw = new BinaryWriter(theClient);
                    try
                    {
                        // Wire format is an Int32 count followed by length-prefixed strings; it
                        // must match the reads in ListenForArgumentsCallback. For example, two
                        // arguments are written as the count 2, then each string.
                        bw.Write(arguments.Length);
                        foreach (string s in arguments)
                            bw.Write(s);
                        // Waits until the first instance has read the message before the client is
                        // disposed.
                        theClient.WaitForPipeDrain();
                    }
                    catch (IOException)
                    {
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (TimeoutException)
                {
                }
        }

        /// <summary>
        /// Listen for incoming arguments from other instances
        /// </summary>
        public void ListenForArguments()
        {
            if (pipeServer != null)
                try
                {
                    pipeServer.BeginWaitForConnection(ListenForArgumentsCallback, null);
                }
                catch
                {
                    Dispose();
                }
        }

        /// <summary>
        /// Dispose the pipe
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose the pipe and its memory
        /// </summary>
        /// <param name="disposing">whether the everything should be cleaned out</param>
        protected virtual void Dispose(bool disposing)
        {
            if (pipeServer != null)
                try
                {
                    pipeServer.Dispose();
                }
                catch
                {
                }
            // A null server makes repeated Dispose calls and ListenForArguments do nothing.
            pipeServer = null;
        }

        private void ListenForArgumentsCallback(IAsyncResult result)
        {
            try
            {
                if (pipeServer != null)
                {
                    pipeServer.EndWaitForConnection(result);

                    BinaryReader br = new BinaryReader(pipeServer);
                    int count = br.ReadInt32();
                    string[] arguments = new string[count];
                    for (int i = 0; i < count; i++)
                        arguments[i] = br.ReadString();
                    // The single server instance must be disconnected before it can accept the
                    // next client.
                    pipeServer.Disconnect();

                    // Listen for more arguments
                    ListenForArguments();

                    // Notify the app that we got some arguments
                    EventHandler<ReceiveArgumentsCompletedEventArgs> handler = ReceiveArgumentsCompleted;
                    // Raised on the pipe's callback thread, not the UI thread.
                    if (handler != null)
                        handler(this, new ReceiveArgumentsCompletedEventArgs(arguments));
                }
            }
            catch
            {
                // Any read failure closes the server, so IsFirstInstance turns false and no
                // further arguments arrive.
                Dispose();
            }
        }

        /// <summary>
        /// Raised when this instance has recieved arguments from another instance
        /// </summary>
        public event EventHandler<ReceiveArgumentsCompletedEventArgs> ReceiveArgumentsCompleted;
    }

    /// <summary>
    /// Represents the event arguments for when another instance has sent some command-line arguements
    /// </summary>
    public class ReceiveArgumentsCompletedEventArgs : EventArgs
    {
        private string[] arguments;

        /// <summary>
        /// Creates the event arguments
        /// </summary>
        /// <param name="arguments">The command-line arguments</param>
        public ReceiveArgumentsCompletedEventArgs(string[] arguments)
        {
            this.arguments = arguments;
        }

        /// <summary>
        /// Gets the recieved command-line arguments
        /// </summary>
        public string[] Arguments
        {
            get { return arguments; }
        }
    }
}
