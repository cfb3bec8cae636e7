namespace Fentetia.Pcee.Common.Controls
{
  using System.Windows.Controls.Primitives;

  /// <summary>
  /// A toggle button that a click only turns on; it turns off only through its IsChecked binding,
  /// as when the profile it shows stops being the active one.
  /// </summary>
  public class BindableToggleButton : ToggleButton
  {
    protected override void OnToggle()
    {
      // SetCurrentValue keeps the IsChecked binding, and a two-way one passes the value on.
      this.SetCurrentValue(IsCheckedProperty, true);
    }
  }
}
