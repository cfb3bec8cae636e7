/*
 * Hosts the borderless editor window: it binds a view model, creates and initializes its own
 * gateway, and keeps the two custom-profile names, the equalizer preset tooltip and the demo-lock
 * overlay state in step with gateway events. Each custom profile has a toggle whose template label
 * and a text box swap visibility so the name can be edited in place. Enter with text saves the
 * name through the view model's gateway, while Enter on empty text, Escape or losing focus restore
 * the stored name. Window size is capped to the screen work area on load and on display changes,
 * and every size change recentres the window. The generic TechnologyViewModel at the end wraps
 * getter and setter delegates for one setting and its enabled flag.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Fentetia.DDP.Controls_Desktop.GraphicEqualizer;
using Fentetia.Interop;
using Fentetia.Pcee.Common;
using Fentetia.Pcee.Editor.Controls;
using Microsoft.Win32;

namespace Fentetia.Pcee.Editor
{
    public partial class EditorViewDS1PC : Window
    {
        /// <summary>
        /// Supplies the custom profile list, the manual-equalizer flag, the demo-mode flags and the
        /// gateway used for renaming profiles and reading the active profile; it is also the
        /// window's DataContext.
        /// </summary>
        private EditorViewModel viewModel;
        /// <summary>
        /// Separate gateway created in the constructor; in this class only its
        /// intelligent-equalizer and active-profile events are used, while names and the active
        /// profile value go through the view model's gateway.
        /// </summary>
        public IFentetiaGateway Gateway { get; private set; }

        /// <summary>
        /// Registered without metadata, so setting it runs no callback here; the RevertProfile
        /// wrapper below reads and writes it.
        /// </summary>
        public static readonly DependencyProperty RevertProfileProperty =
            DependencyProperty.Register("RevertProfile",
                                        typeof(ICommand),
                                        typeof(EditorViewDS1PC));

        /// <summary>
        /// Each change runs OnCustom1ProfileTextChanged, which copies the new text into the first
        /// toggle's Content; this is how the toggle label follows a rename.
        /// </summary>
        public static readonly DependencyProperty Custom1ProfileTextProperty =
            DependencyProperty.Register("Custom1ProfileText",
                                        typeof(string),
                                        typeof(EditorViewDS1PC),
                                        new PropertyMetadata(OnCustom1ProfileTextChanged));

        /// <summary>
        /// Same as the first property, driving the second toggle's label.
        /// </summary>
        public static readonly DependencyProperty Custom2ProfileTextProperty =
            DependencyProperty.Register("Custom2ProfileText",
                                        typeof(string),
                                        typeof(EditorViewDS1PC),
                                        new PropertyMetadata(OnCustom2ProfileTextChanged));

        /// <summary>
        /// Display name of the first custom profile; the text box is reset to this value whenever
        /// an edit is cancelled.
        /// </summary>
        public string Custom1ProfileText
        {
            get
            {
                return (string)GetValue(Custom1ProfileTextProperty);
            }
            set
            {
                SetValue(Custom1ProfileTextProperty, value);
            }
        }

        public string Custom2ProfileText
        {
            get
            {
                return (string)GetValue(Custom2ProfileTextProperty);
            }
            set
            {
                SetValue(Custom2ProfileTextProperty, value);
            }
        }

        /// <summary>
        /// InitializeComponent must run before the name, tooltip and demo-lock updates, because
        /// they touch named elements such as Custom1TextBox, IEQPresetTooltip and DemoLockCanvas.
        /// </summary>
        public EditorViewDS1PC(EditorViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            FentetiaGateway gateway = new FentetiaGateway();
            // Initialized before its events are subscribed below.
            gateway.Initialize();
            this.Gateway = gateway;
            InitializeComponent();
            GetCustomProfileNames();
            UpdateIEQTooltip();
            UpdateDemoLock();
            // The overlay canvas is kept out of Tab and arrow-key navigation so keyboard movement
            // never lands on it.
            KeyboardNavigation.SetTabNavigation(DemoLockCanvas, KeyboardNavigationMode.None);
            KeyboardNavigation.SetDirectionalNavigation(DemoLockCanvas, KeyboardNavigationMode.None);
            // Reloads both names whenever the profile list changes, so toggles and text boxes show
            // the gateway's current names.
            this.viewModel.Gateway.CustomProfilesChanged += (s, e) =>
            {
                GetCustomProfileNames();
            };

            Gateway.IsIntelligentEqualizerEnabledChanged += (s, e) =>
            {
                  UpdateIEQTooltip();
            };

            // Both handlers run on each active-profile change: the first recomputes the demo
            // flags, the second refreshes the tooltip.
            Gateway.ActiveProfileChanged += (s, e) =>
            {
                UpdateDemoLock();
            };
            Gateway.ActiveProfileChanged += (s, e) =>
            {
            	UpdateIEQTooltip();
            };
            // Re-run on display changes too, so a smaller work area after a resolution change
            // shrinks the window again. The static event lets go of the window when it closes.
            this.Loaded += ResizeToFitScreen;
            SystemEvents.DisplaySettingsChanged += ResizeToFitScreen;
            this.Closed += (s, e) =>
            {
                SystemEvents.DisplaySettingsChanged -= ResizeToFitScreen;
            };
            // Recentres within the work area after every resize, including those caused by
            // ResizeToFitScreen; a 1920×1040 work area and a 1014×688 window give Left 453 and Top
            // 176.
            this.SizeChanged += (s, e) =>
            {
                this.Left = (SystemParameters.WorkArea.Width - this.ActualWidth) / 2;
                this.Top = (SystemParameters.WorkArea.Height - this.ActualHeight) / 2;
            };
        }

        /// <summary>
        /// Limits the window size to the work area of the screen.
        /// </summary>
        void ResizeToFitScreen(object sender, EventArgs e)
        {
            // Largest size the layout is shown at: on a larger work area the view keeps this size,
            // on a smaller one it shrinks to fit, e.g. a 1280×640 work area gives 1014 by 640.
            const double originalWidth = 1014;
            const double originalHeight = 688;
            var width = SystemParameters.WorkArea.Width;
            var height = SystemParameters.WorkArea.Height;

            // Width and height are capped independently, so a short screen lowers only the height
            // limit.
            RootViewbox.MaxWidth = Math.Min(originalWidth, width);
            RootViewbox.MaxHeight = Math.Min(originalHeight, height);

            View.Width = Math.Min(originalWidth, width);
            View.Height = Math.Min(originalHeight, height);
        }

        public ICommand RevertProfile
        {
            get
            {
                return (ICommand)GetValue(RevertProfileProperty);
            }
            set
            {
                SetValue(RevertProfileProperty, value);
            }
        }

        /// <summary>
        /// A press outside the equalizer visualizer drags the window; over the visualizer the drag
        /// is skipped so the press is not turned into a window move. The event is marked handled in
        /// both cases.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (!EditorVisualizer.IsMouseOver)
            {
                this.DragMove();
            }
            e.Handled = true;
        }

        protected void OnMinButtonClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Leaving the edit box abandons the edit: the typed text is replaced by the stored name
        /// and the label is shown again. The visibility check stops a second toggle when the box is
        /// already collapsed, for example after Enter has closed it and moved focus to Main.
        /// </summary>
        void Custom1LostFocusHandler(object sender, RoutedEventArgs e)
        {
            if (Custom1TextBox.Visibility == Visibility.Visible)
            {
                ToggleVisibility(Custom1TextBox);
                Custom1TextBox.Text = Custom1ProfileText;
                // The label lives inside the toggle's control template, so it is found by name at
                // run time; the cast expects a TextBlock named ContentControlTextBlock there.
                TextBlock contentTextBlock = (TextBlock)Custom1ToggleControl.Template.FindName("ContentControlTextBlock", Custom1ToggleControl);
                ToggleVisibility(contentTextBlock);
            }
        }

        void Custom2LostFocusHandler(object sender, RoutedEventArgs e)
        {
            if (Custom2TextBox.Visibility == Visibility.Visible)
            {
                ToggleVisibility(Custom2TextBox);
                Custom2TextBox.Text = Custom2ProfileText;
                TextBlock contentTextBlock = (TextBlock)Custom2ToggleControl.Template.FindName("ContentControlTextBlock", Custom2ToggleControl);
                ToggleVisibility(contentTextBlock);
            }
        }

        /// <summary>
        /// Double-click swaps label and text box; when the box becomes visible ToggleVisibility
        /// focuses it and selects all its text.
        /// </summary>
        void Custom1Toggle_OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ToggleVisibility(Custom1TextBox);
            TextBlock contentTextBlock = (TextBlock)Custom1ToggleControl.Template.FindName("ContentControlTextBlock", Custom1ToggleControl);
            ToggleVisibility(contentTextBlock);
        }

        void Custom2Toggle_OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ToggleVisibility(Custom2TextBox);
            TextBlock contentTextBlock = (TextBlock)Custom2ToggleControl.Template.FindName("ContentControlTextBlock", Custom2ToggleControl);
            ToggleVisibility(contentTextBlock);
        }

        /// <summary>
        /// Handles key-up in the first name box: Enter with non-empty text saves it, Enter on empty
        /// text and Escape both cancel, and any other key leaves the box open.
        /// </summary>
        void Custom1TextBox_EnterUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (Custom1TextBox.Text != "")
                {
                    // Setting the property updates the toggle label through its change callback
                    // before the name is sent to the gateway.
                    Custom1ProfileText = Custom1TextBox.Text;
                    // The gateway receives the fixed index 4 with the new name; the second box
                    // sends 5.
                    viewModel.Gateway.SetCustomProfileName(4, Custom1ProfileText);
                    viewModel.OnActiveProfileChanged();
                    ToggleVisibility(Custom1TextBox);
                    TextBlock contentTextBlock = (TextBlock)Custom1ToggleControl.Template.FindName("ContentControlTextBlock", Custom1ToggleControl);
                    ToggleVisibility(contentTextBlock);
                }
                else
                {
                    ToggleVisibility(Custom1TextBox);
                    Custom1TextBox.Text = Custom1ProfileText;
                    TextBlock contentTextBlock = (TextBlock)Custom1ToggleControl.Template.FindName("ContentControlTextBlock", Custom1ToggleControl);
                    ToggleVisibility(contentTextBlock);
                }
            }
            else if (e.Key == Key.Escape)
            {
                ToggleVisibility(Custom1TextBox);
                Custom1TextBox.Text = Custom1ProfileText;
                TextBlock contentTextBlock = (TextBlock)Custom1ToggleControl.Template.FindName("ContentControlTextBlock", Custom1ToggleControl);
                ToggleVisibility(contentTextBlock);
            }
        }

        /// <summary>
        /// Same flow as the first box, for the second custom profile and its controls.
        /// </summary>
        void Custom2TextBox_EnterUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (Custom2TextBox.Text != "")
                {
                    Custom2ProfileText = Custom2TextBox.Text;
                    viewModel.Gateway.SetCustomProfileName(5, Custom2ProfileText);
                    viewModel.OnActiveProfileChanged();
                    ToggleVisibility(Custom2TextBox);
                    TextBlock contentTextBlock = (TextBlock)Custom2ToggleControl.Template.FindName("ContentControlTextBlock", Custom2ToggleControl);
                    ToggleVisibility(contentTextBlock);
                }
                else
                {
                    ToggleVisibility(Custom2TextBox);
                    Custom2TextBox.Text = Custom2ProfileText;
                    TextBlock contentTextBlock = (TextBlock)Custom2ToggleControl.Template.FindName("ContentControlTextBlock", Custom2ToggleControl);
                    ToggleVisibility(contentTextBlock);
                }
            }
            else if (e.Key == Key.Escape)
            {
                ToggleVisibility(Custom2TextBox);
                Custom2TextBox.Text = Custom2ProfileText;
                TextBlock contentTextBlock = (TextBlock)Custom2ToggleControl.Template.FindName("ContentControlTextBlock", Custom2ToggleControl);
                ToggleVisibility(contentTextBlock);
            }
        }

        /// <summary>
        /// Reads the first two entries of CustomProfiles, so the list needs at least two. A stored
        /// name equal to the default text is swapped for the resource string, while a renamed
        /// profile shows as typed: "Custom 1" shows IDS_CUSTOM_1, "Work" shows "Work".
        /// </summary>
        void GetCustomProfileNames()
        {
            Custom1ProfileText = viewModel.Profiles.CustomProfiles[0].Name != "Custom 1" ? viewModel.Profiles.CustomProfiles[0].Name : Fentetia.Pcee.Common.Properties.Resources.IDS_CUSTOM_1;
            // The text boxes are refilled too, so the next edit starts from the current name.
            Custom1TextBox.Text = Custom1ProfileText;
            Custom2ProfileText = viewModel.Profiles.CustomProfiles[1].Name != "Custom 2" ? viewModel.Profiles.CustomProfiles[1].Name : Fentetia.Pcee.Common.Properties.Resources.IDS_CUSTOM_2;
            Custom2TextBox.Text = Custom2ProfileText;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the body on the UI thread at Loaded priority and waits for it, so
        /// the text block is touched there whatever thread raised the gateway event. Manual mode
        /// shows the graphic equalizer description, otherwise the intelligent one.
        /// </summary>
        void UpdateIEQTooltip()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(
                delegate
                {
                    if (viewModel.IsIEQManual)
                    {
                        IEQPresetTooltip.Text = Fentetia.Pcee.Common.Properties.Resources.IDS_PROF_GEQ_DESC;
                    }
                    else
                    {
                        IEQPresetTooltip.Text = Fentetia.Pcee.Common.Properties.Resources.IDS_PROF_IEQ_DESC;
                    }
                }
            ));
        }

        void UpdateDemoLock()
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Loaded, new Action(
                delegate
                {
                    // Demo mode means every bit of mask 0xe0 is set in the active profile: 0xe3 &
                    // 0xe0 gives 0xe0, so demo; 0x60 & 0xe0 gives 0x60, so not demo. The two flags
                    // are always set as opposites.
                    viewModel.IsInDemoMode = (viewModel.Gateway.ActiveProfile & 0xe0) == 0xe0;
                    viewModel.IsNotInDemoMode = !((viewModel.Gateway.ActiveProfile & 0xe0) == 0xe0);
                }
            ));
        }

        /// <summary>
        /// Static, as dependency property callbacks are; the source is this window type because the
        /// property is registered on it.
        /// </summary>
        private static void OnCustom1ProfileTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as EditorViewDS1PC).Custom1ToggleControl.Content = e.NewValue.ToString();
        }

        private static void OnCustom2ProfileTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            (source as EditorViewDS1PC).Custom2ToggleControl.Content = e.NewValue.ToString();
        }
        #region TextBox Visibility

        /// <summary>
        /// Hiding the box hands focus to Main, which also fires the box's LostFocus handler;
        /// showing it forces focus into it. A Hidden box is left unchanged.
        /// </summary>
        private void ToggleVisibility(TextBox sender)
        {
            if (sender.Visibility == Visibility.Visible)
            {
                sender.Visibility = Visibility.Collapsed;
                Main.Focus();
            }
            else if (sender.Visibility == Visibility.Collapsed)
            {
                sender.Visibility = Visibility.Visible;
                ForceFocus(sender);
            }
        }

        /// <summary>
        /// Label counterpart with no focus change; a Hidden label is left unchanged as well.
        /// </summary>
        private void ToggleVisibility(TextBlock sender)
        {
            if (sender.Visibility == Visibility.Visible)
            {
                sender.Visibility = Visibility.Collapsed;
            }
            else if (sender.Visibility == Visibility.Collapsed)
            {
                sender.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Parameterless delegate type used to pass ForceFocus's work to the dispatcher.
        /// </summary>
        delegate void ForceFocusDelegate();

        #endregion

        #region IEQ Icon
        /// <summary>
        /// A preset icon that fails to load is collapsed, so no layout space is kept for it.
        /// </summary>
        protected void OEMOnImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Image).Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Focus Event Handlers

        /// <summary>
        /// Changes behavior of focusing keyboard based on whether Demo Lock Overlay is visible.
        /// </summary>
        protected void OnDemoLockCanvasChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While the overlay is up, focus moves onto it and Main stops Tab, arrow and Return
            // handling, so the editor underneath cannot be driven by keyboard; hiding the overlay
            // restores these and returns focus to Main.
            if (DemoLockCanvas.Visibility == Visibility.Visible)
            {
                DemoLockCanvas.Focus();
                KeyboardNavigation.SetTabNavigation(Main, KeyboardNavigationMode.None);
                KeyboardNavigation.SetDirectionalNavigation(Main, KeyboardNavigationMode.None);
                KeyboardNavigation.SetAcceptsReturn(Main, false);
            }
            else if (DemoLockCanvas.Visibility == Visibility.Collapsed)
            {
                Main.Focus();
                KeyboardNavigation.SetTabNavigation(Main, KeyboardNavigationMode.Continue);
                KeyboardNavigation.SetDirectionalNavigation(Main, KeyboardNavigationMode.Continue);
                KeyboardNavigation.SetAcceptsReturn(Main, true);
            }
        }

        /// <summary>
        /// Ensures that the keyboard focus is deliberately given to the specified TextBox.
        /// </summary>
        /// <remarks>
        /// Under some circumstances, the normal focus methods will pass focus to an incorrect window or element.
        /// This is frequently the process that launches the PC Editor instead of the PC Editor.
        /// In this case, the keyboard must be forced to focus back on the control that the user expects.
        /// Calling Focus alone often does not work, and in some circumstances, may cause an application freeze.
        /// As such, this action is run on a background thread and forced to the UI thread.
        /// </remarks>
        public static void ForceFocus(TextBox FocusedBox)
        {
            // The box is passed as the work item's state; Invoke then blocks the pool thread until
            // the focus calls finish on the box's dispatcher.
            ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
            {
                TextBox textBox = (TextBox)state;
                textBox.Dispatcher.Invoke(DispatcherPriority.Normal, new ForceFocusDelegate(delegate
                {
                    // Element focus, then keyboard focus, then SelectAll, so typing replaces the
                    // whole old name.
                    textBox.Focus();
                    Keyboard.Focus(textBox);
                    textBox.SelectAll();
                }));
            }), FocusedBox);
        }
        #endregion
    }
    /// <summary>
    /// Holds no copy of the setting: the value and the enabled flag are read and written only
    /// through the supplied delegates, so whoever owns those delegates owns the state.
    /// </summary>
    public class TechnologyViewModel<T> : ViewModel
    {
        private Func<T> getter;
        private Action<T> setter;
        private Func<bool> isEnabledGetter;
        private Action<bool> isEnabledSetter;

        public TechnologyViewModel(Func<T> getter, Action<T> setter, Func<bool> isEnabledGetter, Action<bool> isEnabledSetter)
        {
            this.getter = getter;
            this.setter = setter;
            this.isEnabledGetter = isEnabledGetter;
            this.isEnabledSetter = isEnabledSetter;
        }

        public T Value
        {
            get
            {
                return getter();
            }
            set
            {
                // The setter delegate runs only when the value differs, but the change
                // notification is raised on every write, even an equal one.
                if (!object.Equals(getter(), value))
                {
                    setter(value);
                }
                RaiseChanged(() => this.Value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabledGetter();
            }
            set
            {
                // Same rule as Value: write only on a difference, notify on every set.
                if (!object.Equals(isEnabledGetter(), value))
                {
                    isEnabledSetter(value);
                }
                RaiseChanged(() => this.IsEnabled);
            }
        }

        /// <summary>
        /// Range bounds set by the owner; here they only feed the step sizes below.
        /// </summary>
        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double SmallChange
        {
            get
            {
                // A twelfth of the range; Minimum -12 and Maximum 12 give 2.
                return (Maximum - Minimum) / 12;
            }
        }

        public double LargeChange
        {
            get
            {
                // A sixth of the range, twice SmallChange; the same -12 to 12 range gives 4.
                return (Maximum - Minimum) / 6;
            }
        }

        /// <summary>
        /// Virtual, so subclasses can extend it; it calls RaiseChanged with null instead of a
        /// single property expression.
        /// </summary>
        public virtual void Refresh()
        {
            this.RaiseChanged(null);
        }
    }
}
