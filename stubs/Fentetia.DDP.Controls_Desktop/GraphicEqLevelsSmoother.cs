// Stand-in for the maker's control library, which can't be had. The maker's gradual smoothing of
// the equalizer levels is not rebuilt: a level moves to the driver's gain in one step.
namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
  using System;
  using System.Collections.ObjectModel;
  using Fentetia.DDP.Controls_Desktop.Helpers;

  /// <summary>
  /// Keeps the equalizer levels on the driver's gains. A gain is 0..100 over -12..36 dB; a level
  /// is 0..100 over -maxRange()..+maxRange().
  /// </summary>
  public class GraphicEqLevelsSmoother
  {
    private const double RoundingError = 1e-3;

    private readonly ObservableCollection<ObservableItem<double>> gains;
    private readonly ObservableCollection<ObservableItem<double>> levels;
    private readonly Func<double> maxRange;

    public GraphicEqLevelsSmoother(ObservableCollection<ObservableItem<double>> gains, ObservableCollection<ObservableItem<double>> levels, Func<double> maxRange)
    {
      this.gains = gains;
      this.levels = levels;
      this.maxRange = maxRange;
    }

    /// <summary>
    /// Sets each level that differs from its gain by more than a rounding error; a level that
    /// already matches, such as one the user has just moved, is left alone.
    /// </summary>
    public void TryToNormalizeDeltas()
    {
      double range = this.maxRange();
      for (int index = 0; index < this.levels.Count; index++)
      {
        double gain = (this.gains[index].Value / 100 * 48) - 12;
        double level = Math.Min(Math.Max(0, (gain + range) / (2 * range) * 100), 100);
        if (Math.Abs(this.levels[index].Value - level) > RoundingError)
        {
          this.levels[index].Value = level;
        }
      }
    }
  }
}
