/*
 * A compact spectrum bar control with a bindable Values property and a branding image path. Timed
 * refreshing is handed to the BarsContainer element declared in its XAML: Start passes a polling
 * interval and a callback that yields fresh SpectrumValues, and Stop ends that polling.
 */
namespace Fentetia.Pcee.Common.Controls
{
  using System;
  using System.IO;
  using System.Windows;
  using System.Windows.Controls;
  using Fentetia.Pcee.Common.Controls.Primitives;

  /// <summary>
  /// Interaction logic for SmallSpectrumVisualizer.xaml
  /// </summary>
  public partial class SmallSpectrumVisualizer : UserControl
  {
    /// <summary>
    /// Registered without metadata, so Values is null until it is bound or set.
    /// </summary>
    public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(
      "Values", 
      typeof(SpectrumValues),
      typeof(SmallSpectrumVisualizer));

    public SmallSpectrumVisualizer()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Resolved again on every read. The registry-configured path wins only if it is non-null and
    /// the file exists; otherwise the bundled blank image pack URI is returned.
    /// RegistryAccessHelper gives the null default when the key or value is absent or access is
    /// denied.
    /// </summary>
    public string BrandingImageSource
    {
      get
      {
        string brandingImageFilePath = RegistryAccessHelper.GetAppKeyValue("66", (string)null);
        if ((brandingImageFilePath != null) && File.Exists(brandingImageFilePath))
        {
          return brandingImageFilePath;
        }
        return ("pack://application:,,,/ddpc;component/Resources/blank_small.png");
      }
    }

    public SpectrumValues Values
    {
      get
      {
        return (SpectrumValues)this.GetValue(ValuesProperty);
      }
      set
      {
        this.SetValue(ValuesProperty, value);
      }
    }

    public void Start(TimeSpan interval, Func<SpectrumValues> valuesExpression)
    {
      this.BarsContainer.Start(interval, valuesExpression);
    }

    public void Stop()
    {
      this.BarsContainer.Stop();
    }
  }
}
