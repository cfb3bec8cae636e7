// Stand-in for the maker's control library, which can't be had. The maker's smoothing of the
// equalizer levels is not rebuilt: the levels stay as the user and the view model set them.
namespace Fentetia.DDP.Controls_Desktop.GraphicEqualizer
{
  using System;
  using System.Collections.ObjectModel;
  using Fentetia.DDP.Controls_Desktop.Helpers;

  public class GraphicEqLevelsSmoother
  {
    public GraphicEqLevelsSmoother(ObservableCollection<ObservableItem<double>> gains, ObservableCollection<ObservableItem<double>> levels, Func<double> maxRange)
    {
    }

    public void TryToNormalizeDeltas()
    {
    }
  }
}
