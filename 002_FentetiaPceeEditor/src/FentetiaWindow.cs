using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Fentetia.Pcee.Editor
{
    public class FentetiaWindow : Window
    {
        public static readonly DependencyProperty LeftMenuProperty =
            DependencyProperty.Register("LeftMenu", typeof(object), typeof(FentetiaWindow),
                new FrameworkPropertyMetadata(OnLeftMenuChanged));

        public static readonly DependencyProperty TopMenuProperty =
            DependencyProperty.Register("TopMenu", typeof(object), typeof(FentetiaWindow),
                new FrameworkPropertyMetadata(OnTopMenuChanged));

        public static readonly DependencyProperty CopyrightProperty =
            DependencyProperty.Register("Copyright", typeof(string), typeof(FentetiaWindow));

        static FentetiaWindow()
        {
            // Looks up the default style under FentetiaWindow's own key, so its themed template
            // replaces the one Window uses.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FentetiaWindow), new FrameworkPropertyMetadata(typeof(FentetiaWindow)));
        }

        public FentetiaWindow()
        {
            // Math.Min keeps any smaller limit already set. For example, with the default Infinity
            // and a 1040-pixel-high work area, MaxHeight becomes 1040.
            MaxHeight = Math.Min(SystemParameters.WorkArea.Height, MaxHeight);
            MaxWidth = Math.Min(SystemParameters.WorkArea.Width, MaxWidth);
        }

        [Category("Content"), Bindable(true)]
        public Object LeftMenu
        {
            get { return GetValue(LeftMenuProperty); }
            set { SetValue(LeftMenuProperty, value); }
        }

        public Object TopMenu
        {
            get { return GetValue(TopMenuProperty); }
            set { SetValue(TopMenuProperty, value); }
        }

        public string Copyright
        {
            get { return (string)GetValue(CopyrightProperty); }
            set { SetValue(CopyrightProperty, value); }
        }

        private static void OnLeftMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FentetiaWindow p = (FentetiaWindow)d;

            // The old menu is detached before the new one is attached, so the menu content takes
            // part in DataContext inheritance and resource lookup through the logical tree.
            p.RemoveLogicalChild(e.OldValue);
            p.AddLogicalChild(e.NewValue);
        }

        private static void OnTopMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FentetiaWindow p = (FentetiaWindow)d;

            p.RemoveLogicalChild(e.OldValue);
            p.AddLogicalChild(e.NewValue);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // This pins the window to the bottom-right corner after every resize. For example,
            // with the work area's right edge at 1920 and ActualWidth 400, Left becomes 1520.
            Left = SystemParameters.WorkArea.Right - ActualWidth;
            Top = SystemParameters.WorkArea.Bottom - ActualHeight;
        }
    }
}
