/*
 * A HeaderedContentControl with one extra bindable ICommand property, ContextualCommand, which
 * this class never invokes itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;

namespace Fentetia.Pcee.Editor.Controls
{
    public class ProfileHeaderedContentControl : HeaderedContentControl
    {
        public ICommand ContextualCommand
        {
            get { return (ICommand)GetValue(ContextualCommandProperty); }
            set { SetValue(ContextualCommandProperty, value); }
        }

        /// <summary>
        /// It has no metadata, so the default is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty ContextualCommandProperty =
        DependencyProperty.Register("ContextualCommand", typeof(ICommand), typeof(ProfileHeaderedContentControl));
    }
}
