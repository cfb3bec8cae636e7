/*
 * Code-behind for the profiles table that exposes a bindable RevertProfile command; the control
 * never runs the command itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Fentetia.Pcee.Editor.Controls
{
    /// <summary>
    /// Interaction logic for ProfilesTableEditor.xaml
    /// </summary>
    public partial class ProfilesTableEditor : UserControl
    {
        public ProfilesTableEditor()
        {
            InitializeComponent();         
        }

        public ICommand RevertProfile 
        {
            get { return (ICommand)GetValue(RevertProfileProperty); }
            set { SetValue(RevertProfileProperty, value); }
        }

         /// <summary>
         /// It is registered without metadata, so RevertProfile stays null until something sets or
         /// binds it.
         /// </summary>
         public static readonly DependencyProperty RevertProfileProperty =
            DependencyProperty.Register("RevertProfile", typeof(ICommand), typeof(ProfilesTableEditor));
    }
}
