/*
 * Code-behind for an equalizer user control that only loads its XAML content and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Fentetia.Pcee.Editor.Controls
{
    /// <summary>
    /// Interaction logic for DS1PCIntelligentEqualizer.xaml
    /// </summary>
    public partial class DS1PCIntelligentEqualizer : UserControl
    {
        public DS1PCIntelligentEqualizer()
        {
            InitializeComponent();
        }
    }
}
