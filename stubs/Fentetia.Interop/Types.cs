// Stand-in for the audio driver's gateway: the values and event arguments that it hands out.
namespace Fentetia.Interop
{
  using System;

  /// <summary>
  /// The driver's technology switches; FentetiaViewModel compares whole values only.
  /// </summary>
  [Flags]
  public enum MasterEnables
  {
  }

  /// <summary>
  /// One graphic-EQ band, its gain in dB.
  /// </summary>
  public struct EqualizerValue
  {
    public float Gain { get; set; }
  }

  public class VisualizationData
  {
    public float[] Excitations { get; set; }

    public float[] Gains { get; set; }
  }

  public class ValueChangedEventArgs<T> : EventArgs
  {
    public ValueChangedEventArgs(T value)
    {
      this.Value = value;
    }

    public T Value { get; private set; }
  }

  public class EnableStateChangedEventArgs : ValueChangedEventArgs<bool>
  {
    public EnableStateChangedEventArgs(bool value)
      : base(value)
    {
    }
  }

  public class ProfileDirtyStateChangedEventArgs : ValueChangedEventArgs<bool>
  {
    public ProfileDirtyStateChangedEventArgs(bool value)
      : base(value)
    {
    }
  }

  public class ProfileEQDirtyStateChangedEventArgs : ValueChangedEventArgs<bool>
  {
    public ProfileEQDirtyStateChangedEventArgs(bool value)
      : base(value)
    {
    }
  }

  public class ActiveProfileChangedEventArgs : ValueChangedEventArgs<int>
  {
    public ActiveProfileChangedEventArgs(int value)
      : base(value)
    {
    }
  }

  public class IEQStateChangedEventArgs : ValueChangedEventArgs<int>
  {
    public IEQStateChangedEventArgs(int value)
      : base(value)
    {
    }
  }
}
