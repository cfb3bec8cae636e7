/*
 * Plays a main demo video and a hold-screen video, and forwards script commands embedded in the
 * video through CommandParser to a gateway. The gateway's profile and enabled state are read once
 * at startup, then written back each time playback stops and when the window closes. Mouse moves
 * and key presses show a toolbar, which a two-second timer hides again while playback runs. A
 * gateway COM failure shows an error and ends the application with code 2. A media player version
 * failure ends it with code 5.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using Fentetia.Interop;
using Fentetia.Pcee.Common;

namespace Fentetia.Pcee.Demo
{
    public partial class MainWindow : Window
    {
        public bool IsStopped
        {
            get { return (bool)this.GetValue(MainWindow.IsStoppedProperty); }
            set { this.SetValue(MainWindow.IsStoppedProperty, value); }
        }

        public string MediaFileName
        {
            // Reads the file name from an application registry value, passing DefaultMediaFileName
            // as the fallback.
            get { return RegistryAccessHelper.GetAppKeyValue<string>(@"65", this.DefaultMediaFileName); }
        }

        public string HoldScreenFileName
        {
            get { return RegistryAccessHelper.GetAppKeyValue<string>(@"68", this.DefaultHoldScreenFileName); }
        }

        private const string WindowsMediaPlayerDownloadPage = @"http://go.microsoft.com/fwlink/?LinkId=159730";
        private const string ScriptCommandType = @"FentetiaDemo";
        private string DefaultMediaFileName { get { return "Demo-Content.wmv"; } }
        private string DefaultHoldScreenFileName { get { return "Hold-Screen.wmv"; } }

        private CommandParser parser;
        private IFentetiaGateway gateway;
        private bool isShuttingDown;
        /// <summary>
        /// The default of true marks the window as stopped until Restart first runs.
        /// </summary>
        public static readonly DependencyProperty IsStoppedProperty =
            DependencyProperty.Register(@"IsStopped", typeof(bool), typeof(MainWindow),
            new UIPropertyMetadata(true));
        private DispatcherTimer toolbarTimer;
        /// <summary>
        /// Captured in OnInitialized and written back to the gateway by Stop and OnClosed.
        /// </summary>
        private int profileActiveAtStartup;
        private bool enabledStateAtStartup;
        private Uri MainMediaUri;
        private Uri HoldMediaUri;
        /// <summary>
        /// True only while ShowMessageBox is open; it blocks a second media-failure dialog and any
        /// exit-code-0 shutdown.
        /// </summary>
        private bool isShowingMessageBox;

        public MainWindow()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            // On a null gateway the window closes at once, and OnClosed then skips the gateway and
            // calls Shutdown(0).
            this.gateway = ProgramHelper.InitializeAndVerifyVersion();
            if (gateway == null)
            {
                this.Close();
                return;
            }

            // OnMediaEnded and OnMouseDown compare demoPlayer.Source with these two Uris to tell
            // which video is loaded.
            this.MainMediaUri = new Uri(this.MediaFileName, UriKind.Relative);
            this.HoldMediaUri = new Uri(this.HoldScreenFileName, UriKind.Relative);
            this.demoPlayer.Source = this.MainMediaUri;
            // Runs before the profile and enabled state are read, so the saved values come after
            // the forced revert.
            this.ShieldAction(() => this.gateway.ForceRevertFromDemoMode());
            this.ShieldAction(() => this.profileActiveAtStartup = this.gateway.ActiveProfile);
            this.ShieldAction(() => this.enabledStateAtStartup = this.gateway.IsFentetiaEnabled);
            this.parser = new CommandParser(this.gateway);

            base.OnInitialized(e);

            // Handlers are attached only after the gateway, parser and media Uris exist, because
            // each handler uses them.
            this.demoPlayer.ScriptCommand += this.OnScriptCommand;
            this.demoPlayer.MediaEnded += this.OnMediaEnded;
            this.demoPlayer.MediaFailed += this.OnMediaFailed;

            // Each tick hides the toolbar. ShowToolbar stops and restarts the timer, so during
            // playback the toolbar hides two seconds after the last mouse move or key press.
            this.toolbarTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Input, this.OnToolbarTimerTick, this.Dispatcher);
            var resHideToolbar = this.Resources[@"HideToolbarStoryboard"] as Storyboard;
            resHideToolbar.Begin();
            resHideToolbar.Stop();
            var resShowToolbar = this.Resources[@"ShowToolbarStoryboard"] as Storyboard;
            resShowToolbar.Begin();
            resShowToolbar.Stop();

            // Starts the main video from position zero.
            this.Restart();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.ShowToolbar();
        }

        private void OnToolbarTimerTick(object sender, EventArgs e)
        {
            this.HideToolbar();
        }

        /// <summary>
        /// The show storyboard begins only when it is not already active, so repeated mouse moves
        /// do not restart it. The hide timer restarts only while playing, so the toolbar stays
        /// visible once stopped.
        /// </summary>
        private void ShowToolbar()
        {
            this.toolbarTimer.Stop();
            var sb = this.Resources[@"HideToolbarStoryboard"] as Storyboard;
            sb.Stop();
            var sbShow = this.Resources[@"ShowToolbarStoryboard"] as Storyboard;
            if (ClockState.Active != sbShow.GetCurrentState())
            {
                sbShow.Begin();
            }

            if (!this.IsStopped)
            {
                this.toolbarTimer.Start();
            }
        }

        /// <summary>
        /// Stops the timer first so that a pending tick cannot call HideToolbar again.
        /// </summary>
        private void HideToolbar()
        {
            this.toolbarTimer.Stop();
            var sb = this.Resources[@"ShowToolbarStoryboard"] as Storyboard;
            sb.Stop();
            var sbHide = this.Resources[@"HideToolbarStoryboard"] as Storyboard;
            sbHide.Begin();
        }

        private void OnMediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Only a media player version failure is handled here, and only when no dialog is
            // open. The message is shown, and OK opens the download page before exiting with code
            // 5.
            if (e.ErrorException != null && (e.ErrorException is InvalidWmpVersionException) &&
                !this.isShowingMessageBox)
            {
                var message = string.Format(CultureInfo.CurrentCulture, Common.Properties.Resources.IDS_ERROR_05, Common.Properties.BrandingConstants.DaaProductName);
                var r = this.ShowMessageBox(message, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (r == System.Windows.MessageBoxResult.OK)
                {
                    System.Diagnostics.Process.Start(WindowsMediaPlayerDownloadPage);
                }
                this.Shutdown(5);
                e.Handled = true;
            }
        }

        private void OnMediaEnded(object sender, EventArgs args)
        {
            // If the main video ends with looping off, the window switches to the hold screen and
            // plays it. Every other case replays the current source. If IsChecked is null, "==
            // false" is false, so the main video loops.
            if (this.demoPlayer.Source == this.MainMediaUri && this.LoopToggleButton.IsChecked == false)
            {
                this.Stop();
                // Stop runs before the source changes so that the gateway state is restored before
                // the hold screen plays.
                this.demoPlayer.Source = this.HoldMediaUri;
                this.Restart();
                return;
            }
            this.Restart();
        }

        private void OnScriptCommand(object sender, MediaScriptCommandRoutedEventArgs e)
        {
            // Commands of any other type are ignored. GetCommand returning null means the value
            // was not recognised, and nothing runs.
            if (e.ParameterType == ScriptCommandType)
            {
                var handler = this.parser.GetCommand(e.ParameterValue);
                if (handler != null)
                {
                    this.ShieldAction(handler);
                }
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A click on the hold screen returns to the main video and consumes the event; clicks
            // during the main video pass through unhandled.
            if (this.demoPlayer.Source == this.HoldMediaUri)
            {
                this.Stop();
                this.demoPlayer.Source = this.MainMediaUri;
                this.Restart();
                e.Handled = true;
            }

            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            switch (e.Key)
            {
                case System.Windows.Input.Key.Escape:
                    this.Quit();
                    break;
                case System.Windows.Input.Key.Space:
                    this.Restart();
                    break;
                case System.Windows.Input.Key.L:
                    // Toggles the checkbox: false becomes true, true becomes false, and null
                    // becomes false.
                    this.LoopToggleButton.IsChecked = this.LoopToggleButton.IsChecked == false;
                    this.ShowToolbar();
                    break;
                default:
                    this.ShowToolbar();
                    break;
            }
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        private void Quit()
        {
            this.Stop();
            this.Close();
        }

        /// <summary>
        /// Stop runs first so that the gateway state is restored and the player is stopped before
        /// rewinding to zero.
        /// </summary>
        private void Restart()
        {
            this.Stop();
            this.demoPlayer.Position = new TimeSpan(0);
            this.demoPlayer.Play();
            this.IsStopped = false;
            this.HideToolbar();
        }

        private void Stop()
        {
            // Each restore goes through its own ShieldAction call, so a COM failure in one still
            // lets the later ones be tried.
            this.demoPlayer.Stop();
            this.IsStopped = true;
            this.ShowToolbar();
            this.ShieldAction(() => this.gateway.RevertFromDemoMode());
            this.ShieldAction(() => this.gateway.ActiveProfile = this.profileActiveAtStartup);
            this.ShieldAction(() => this.gateway.IsFentetiaEnabled = this.enabledStateAtStartup);
        }

        /// <summary>
        /// The restore here swallows every exception instead of using ShieldAction. The gateway is
        /// disposed if it implements IDisposable. Shutdown(0) is required because ShutdownMode is
        /// explicit.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.gateway != null)
            {
                using (this.gateway as IDisposable)
                {
                    try
                    {
                        this.gateway.RevertFromDemoMode();
                        this.gateway.ActiveProfile = this.profileActiveAtStartup;
                        this.gateway.IsFentetiaEnabled = this.enabledStateAtStartup;
                    }
                    catch
                    {
                    }
                }
                this.gateway = null;
            }
            this.Shutdown(0);
        }

        private void OnExitButtonClick(object sender, RoutedEventArgs e)
        {
            this.Quit();
        }

        /// <summary>
        /// Only COMException is caught; any other exception propagates to the caller.
        /// </summary>
        private void ShieldAction(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                this.ShowMessageBox(Common.Properties.Resources.IDS_ERROR_02, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Shutdown(2);
            }
        }

        /// <summary>
        /// Only the first accepted call ends the application. An exit code of 0 requested while a
        /// dialog is open is ignored without setting isShuttingDown, so a later call can still end
        /// it. For example, Shutdown(2) after a COM error takes effect, and a following Shutdown(0)
        /// from OnClosed does nothing.
        /// </summary>
        private void Shutdown(int exitCode)
        {
            if (!isShuttingDown)
            {
                if (this.isShowingMessageBox && exitCode == 0)
                {
                }
                else
                {
                    this.isShuttingDown = true;
                    var app = Application.Current;
                    if (app != null)
                    {
                        app.Shutdown(exitCode);
                    }
                }
            }
        }

        /// <summary>
        /// Topmost is turned off so the dialog can appear above this window. It is set back to true
        /// afterwards, whatever its earlier value. The owner is a zero-size, borderless window kept
        /// out of the taskbar, shown only to parent the dialog and closed right after.
        /// </summary>
        private MessageBoxResult ShowMessageBox(string messageBoxText,
            MessageBoxButton button, MessageBoxImage icon)
        {
            this.Topmost = false;
            this.isShowingMessageBox = true;
            var parentWindow = new Window
            {
                Width = 0,
                Height = 0,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
                Focusable = false,
                ResizeMode = ResizeMode.NoResize
            };
            parentWindow.Show();
            var r = System.Windows.MessageBox.Show(
                parentWindow,
                messageBoxText,
                Common.Properties.BrandingConstants.DaaProductName,
                button,
                icon);
            parentWindow.Close();
            this.isShowingMessageBox = false;
            this.Topmost = true;
            return r;
        }
    }
}
