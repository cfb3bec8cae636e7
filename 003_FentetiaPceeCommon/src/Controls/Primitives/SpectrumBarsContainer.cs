namespace Fentetia.Pcee.Common.Controls.Primitives
{
  using System;
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Threading;

  /// <summary>
  /// Draws one bar per spectrum level, its height in proportion to the level from 0 to 100.
  /// </summary>
  public class SpectrumBarsContainer : FrameworkElement
  {
    private DispatcherTimer timer;
    private SpectrumValues values;

    /// <summary>
    /// Reads the values every interval and draws them, until Stop.
    /// </summary>
    public void Start(TimeSpan interval, Func<SpectrumValues> valuesExpression)
    {
      this.Stop();
      this.timer = new DispatcherTimer { Interval = interval };
      this.timer.Tick += (s, e) =>
      {
        this.values = valuesExpression();
        this.InvalidateVisual();
      };
      this.timer.Start();
    }

    public void Stop()
    {
      if (this.timer != null)
      {
        this.timer.Stop();
        this.timer = null;
      }
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      if ((this.values == null) || (this.values.Levels == null))
      {
        return;
      }

      double barWidth = this.ActualWidth / this.values.Levels.Count;
      for (int index = 0; index < this.values.Levels.Count; index++)
      {
        double height = this.ActualHeight * Math.Min(Math.Max(this.values.Levels[index], 0), 100) / 100;
        drawingContext.DrawRectangle(SystemColors.HighlightBrush, null, new Rect(index * barWidth, this.ActualHeight - height, barWidth * 0.8, height));
      }
    }
  }
}
