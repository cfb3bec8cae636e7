// Stand-in for the maker's control library, which can't be had: the graphic equalizer control.
namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;

  /// <summary>
  /// Shows each ObservableItem&lt;double&gt; of its ItemsSource as a vertical slider from 0 to
  /// 100, bound two-way to the item's Value.
  /// </summary>
  public class GraphicEQ : ItemsControl
  {
    public GraphicEQ()
    {
      var slider = new FrameworkElementFactory(typeof(Slider));
      slider.SetValue(Slider.OrientationProperty, Orientation.Vertical);
      slider.SetValue(RangeBase.MinimumProperty, 0.0);
      slider.SetValue(RangeBase.MaximumProperty, 100.0);
      slider.SetBinding(RangeBase.ValueProperty, new Binding("Value") { Mode = BindingMode.TwoWay });
      this.ItemTemplate = new DataTemplate { VisualTree = slider };

      var panel = new FrameworkElementFactory(typeof(StackPanel));
      panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
      this.ItemsPanel = new ItemsPanelTemplate(panel);
    }
  }
}
