/*
 * Runs when the application starts and keeps it open only if the default audio render endpoint's
 * enumerator name matches one of two accepted bus names. A mismatch shows an error and exits with
 * code 6, and any exception during the check exits with code 7.
 */
using System;
using System.Windows;

namespace Fentetia.Pcee.Demo
{
    public partial class App : Application
    {
        private const string HDEndpointBusName = "HDAUDIO";
        private const string BTEndpointBusName = "ACPI";           // Even though this is the Enumerator Bus Name

        public App()
            : base()
        {
            Common.ProgramHelper.InitializeCultures();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Windows closing no longer ends the process, so every exit, including MainWindow's
            // normal close, must go through an explicit Shutdown call.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            try
            {
                var enumerator = new Fentetia.Pcee.MultimediaDevice.MMDeviceEnumerator();
                var device = enumerator.DefaultRenderEndpoint;
                var deviceProperties = device.PropertyStore;
                var busName = deviceProperties.EnumeratorName;
                // The comparison ignores case, and Equals returns false for a null bus name, so
                // such an endpoint counts as unsupported.
                bool onSupportedEndpoint =
                    HDEndpointBusName.Equals(busName, StringComparison.InvariantCultureIgnoreCase) ||
                    BTEndpointBusName.Equals(busName, StringComparison.InvariantCultureIgnoreCase);
                if (!onSupportedEndpoint)
                {
                    MessageBox.Show(Common.Properties.Resources.IDS_ERROR_06,
                        null,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    this.Shutdown(6);
                }
            }
            catch (Exception)
            {
                this.Shutdown(7);
            }
        }
    }
}
