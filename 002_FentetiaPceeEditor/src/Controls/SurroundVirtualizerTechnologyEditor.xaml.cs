/*
 * Holds a converter that maps whether a value is null to a Visibility, plus an editor control
 * whose Speakers and Headphones values are untyped, bindable dependency properties. The converter
 * comes as two shared static instances, normal and inverted, so XAML can use either without
 * declaring its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Fentetia.Pcee.Editor.Controls
{
    public class NullToVisibilityConverter : IValueConverter
    {
        public static NullToVisibilityConverter Instance = new NullToVisibilityConverter();
        /// <summary>
        /// This instance flips the result, so null becomes Visible and any object becomes
        /// Collapsed.
        /// </summary>
        public static NullToVisibilityConverter InvertedInstance = new NullToVisibilityConverter {Inverted = true};
              
    
        public bool Inverted { get; set; }

        public object Convert(
          object value, 
          Type targetType, 
          object parameter,
          System.Globalization.CultureInfo culture)
        {
            // Collapsed rather than Hidden is returned, so a hidden element takes up no layout
            // space. Only null counts as empty: an empty string or zero still gives Visible.
            if (value == null)
            {
                return Inverted ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return Inverted ? Visibility.Collapsed : Visibility.Visible;
            }
        }
    
        public object ConvertBack(
            object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way conversion is possible, so two-way bindings through this converter fail
            // on write-back.
            throw new NotSupportedException();
        }    
    }

    /// <summary>
    /// Interaction logic for SurroundVirtualizerTechnologyEditor.xaml
    /// </summary>
    public partial class SurroundVirtualizerTechnologyEditor : UserControl
    {
        public SurroundVirtualizerTechnologyEditor()
        {
            InitializeComponent();
        }

        public object Speakers
        {
            get { return GetValue(SpeakersProperty); }
            set { SetValue(SpeakersProperty, value); }
        }

        public object Headphones
        {
            get { return GetValue(HeadphonesProperty); }
            set { SetValue(HeadphonesProperty, value); }
        }

        /// <summary>
        /// Both properties are typed as object and have no metadata, so any value is accepted and
        /// each defaults to null.
        /// </summary>
        public static readonly DependencyProperty SpeakersProperty =
        DependencyProperty.Register("Speakers", typeof(object), typeof(SurroundVirtualizerTechnologyEditor));

        public static readonly DependencyProperty HeadphonesProperty =
        DependencyProperty.Register("Headphones", typeof(object), typeof(SurroundVirtualizerTechnologyEditor));
    }
}
