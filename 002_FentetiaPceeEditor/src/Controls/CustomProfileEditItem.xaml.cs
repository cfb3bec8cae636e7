/*
 * Shows one ProfileInfo, taken from the DataContext, as a toggle button with an inline name
 * editor, and switches between a watermark, a named label and a text box. When the DataContext
 * changes, the model is captured and the control goes back to display state. A click activates a
 * named profile but opens the editor for an unnamed one. A double-click also opens the editor for
 * an active profile. Editing ends when focus leaves the text box, which pushes the text into
 * Model.Name, and Escape restores the bound text first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Fentetia.Pcee.Common;

namespace Fentetia.Pcee.Editor.Controls
{
    /// <summary>
    /// Interaction logic for CustomProfileEditItem.xaml
    /// </summary>
    public partial class CustomProfileEditItem : UserControl
    {
        public CustomProfileEditItem()
        {
            InitializeComponent();
            this.DataContextChanged += OnProfileInfoChanged;
        }

        private void OnProfileInfoChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A DataContext that is not a ProfileInfo leaves Model null, and the display is then
            // left as it was.
            Model = e.NewValue as ProfileInfo;
            if (Model != null)
            {
                ShowWithoutInput();
            }
        }

        private void OnToggleButtonClick(object sender, RoutedEventArgs e)
        {
            // An unnamed profile cannot be activated: the first click opens the editor, and a
            // second click while it is open moves focus away, which closes it.
            if ( String.IsNullOrEmpty(Model.Name))
            {
                if(InputTextBox.Visibility != Visibility.Visible)
                {
                    InputTextBox.Visibility = Visibility.Visible;
                    InputTextBox.SelectAll();
                    InputTextBox.Focus();
                    return;
                }
                else
                {
                    ToggleButton.Focus();
                    return;
                }                
            }    
            Model.IsActive = true;
        }

        private void OnToggleButtonDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opening the editor on an active profile lets a double-click rename it; a named
            // inactive profile is only activated.
            if (String.IsNullOrEmpty(Model.Name) || Model.IsActive )
            {
                if (InputTextBox.Visibility != Visibility.Visible)
                {
                    InputTextBox.Visibility = Visibility.Visible;
                    InputTextBox.SelectAll();
                    InputTextBox.Focus();
                }
                else
                {
                    ToggleButton.Focus();
                }
            }
            else
            {
                Model.IsActive = true;                
            }
            // Marking the event handled stops the double-click from being processed further up the
            // route.
            e.Handled = true;
        }

        public ProfileInfo Model
        {
            get;
            private set;
        }

        private void OnDeleteButtonClick(object sender, RoutedEventArgs e)
        {
            // Clearing the name sends the item back to its watermark state; Handled keeps the
            // click from bubbling on to ancestor handlers.
            Model.Name = null;
            ShowWithoutInput();
            e.Handled = true;
        }

        private void InputTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Both labels are hidden so only the text box shows while the user types.
            Watermark.Visibility = Visibility.Collapsed;
            Unselected.Visibility = Visibility.Collapsed;
        }

        private void InputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            ShowWithoutInput();
        }

        private void ShowWithoutInput()
        {
            //Force update from TextBox to Binding
            this.InputTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            this.InputTextBox.Visibility = Visibility.Collapsed;
            // Exactly one label is left visible: the watermark for a null or empty name, and
            // Unselected for any other name.
            if (String.IsNullOrEmpty(Model.Name))
            {
                Watermark.Visibility = Visibility.Visible;
                Unselected.Visibility = Visibility.Collapsed;
            }
            else
            {
                Watermark.Visibility = Visibility.Collapsed;
                Unselected.Visibility = Visibility.Visible;
            }
        }

        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits by moving focus to the toggle button, not by closing the editor
            // directly.
            if(e.Key == Key.Return)
            {
                ToggleButton.Focus();
                return;
            }
            if(e.Key == Key.Escape)
            {
                //Force update from Binding to TextBox
                this.InputTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();

                ToggleButton.Focus();
            }
        }
    }
}
