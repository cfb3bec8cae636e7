namespace Fentetia.Pcee.Common.Controls.Primitives
{
  using System.Collections.Generic;

  /// <summary>
  /// The levels of the spectrum bars, each from 0 to 100.
  /// </summary>
  public class SpectrumValues
  {
    public IList<double> Levels { get; set; }
  }
}
