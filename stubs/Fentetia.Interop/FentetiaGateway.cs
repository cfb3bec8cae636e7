// Stand-in for the audio driver's gateway: the driver is a device that is not here. It keeps the
// driver's state in this process alone and analyses no audio.
namespace Fentetia.Interop
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Every instance works on one driver state per process and, until disposed, hears every change
  /// of it, raised only when a value really changes.
  /// </summary>
  public class FentetiaGateway : IFentetiaGateway, IDisposable
  {
    private const int BandCount = 20;
    private const float GEQRangeMax = 12;

    private static readonly object LockObject = new object();
    private static readonly List<FentetiaGateway> Instances = new List<FentetiaGateway>();

    /// <summary>
    /// The six user profiles and the four demo profiles 224 to 227.
    /// </summary>
    private static readonly Dictionary<int, Profile> Profiles =
      new[] { 0, 1, 2, 3, 4, 5, 224, 225, 226, 227 }.ToDictionary(id => id, id => new Profile());

    /// <summary>
    /// The names of custom profiles 4 and 5.
    /// </summary>
    private static readonly string[] CustomProfileNames = { "Custom 1", "Custom 2" };

    private static int activeProfile;
    private static bool isEnabled = true;
    private static bool isInDemoMode;
    private static int profileBeforeDemo;
    private static bool enabledBeforeDemo;

    public FentetiaGateway()
    {
      lock (LockObject)
      {
        Instances.Add(this);
      }
    }

    public event EventHandler<EnableStateChangedEventArgs> EnableStateChanged;

    public event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged;

    public event EventHandler<ProfileDirtyStateChangedEventArgs> ProfileDirtyStateChanged;

    public event EventHandler<ProfileEQDirtyStateChangedEventArgs> ProfileEQDirtyStateChanged;

    public event EventHandler<IEQStateChangedEventArgs> IsIntelligentEqualizerEnabledChanged;

    public event EventHandler CustomProfilesChanged;

    /// <summary>
    /// The driver's version, which is this assembly's own.
    /// </summary>
    public Version Version
    {
      get { return typeof(FentetiaGateway).Assembly.GetName().Version; }
    }

    public int ActiveProfile
    {
      get { return Read(() => activeProfile); }
      set { Change(() => SetActiveProfile(value)); }
    }

    public bool IsFentetiaEnabled
    {
      get { return Read(() => isEnabled); }
      set { Change(() => isEnabled = value); }
    }

    public int IntelligentEqualizer
    {
      get { return Read(() => Profiles[activeProfile].Equalizer); }
      set { Change(() => Profiles[activeProfile].Equalizer = value); }
    }

    public bool IsInDemoMode
    {
      get { return Read(() => isInDemoMode); }
    }

    public bool IsProfileDirty
    {
      get { return Read(() => Profiles[activeProfile].IsDirty); }
    }

    public bool IsEQDirty
    {
      get { return Read(() => Profiles[activeProfile].IsEQDirty); }
    }

    public int VisualizationSamplingPeriod
    {
      get { return 50; }
    }

    /// <summary>
    /// There is no driver to connect to: an instance works from its construction on.
    /// </summary>
    public void Initialize()
    {
    }

    public void Dispose()
    {
      lock (LockObject)
      {
        Instances.Remove(this);
      }
    }

    /// <summary>
    /// Entering demo mode remembers the profile and enable state to go back to.
    /// </summary>
    public void SetDemoProfileAndEnable(int profile, bool enable)
    {
      Change(() =>
      {
        if (!isInDemoMode)
        {
          profileBeforeDemo = activeProfile;
          enabledBeforeDemo = isEnabled;
          isInDemoMode = true;
        }

        SetActiveProfile(profile);
        isEnabled = enable;
      });
    }

    /// <summary>
    /// Puts back what was remembered on entering demo mode; out of demo mode it does nothing.
    /// </summary>
    public void RevertFromDemoMode()
    {
      Change(() =>
      {
        if (isInDemoMode)
        {
          isInDemoMode = false;
          activeProfile = profileBeforeDemo;
          isEnabled = enabledBeforeDemo;
        }
      });
    }

    public void ForceRevertFromDemoMode()
    {
      this.RevertFromDemoMode();
    }

    public bool IsProfileIdDirty(int profileId)
    {
      return Read(() => Profiles[profileId].IsDirty);
    }

    /// <summary>
    /// A copy of the active profile's bands.
    /// </summary>
    public EqualizerValue[] GetGraphicEqualizer()
    {
      return Read(() => Profiles[activeProfile].Gains.Select(gain => new EqualizerValue { Gain = gain }).ToArray());
    }

    /// <summary>
    /// Sets the active profile's bands, each held to -12..12 dB.
    /// </summary>
    public void SetGraphicEqualizer(EqualizerValue[] values)
    {
      Change(() =>
      {
        for (int index = 0; index < BandCount; index++)
        {
          Profiles[activeProfile].Gains[index] = Math.Max(-GEQRangeMax, Math.Min(GEQRangeMax, values[index].Gain));
        }
      });
    }

    public float GetGEQRangeMax()
    {
      return GEQRangeMax;
    }

    public int GetVisualizationSamplingPeriod()
    {
      return this.VisualizationSamplingPeriod;
    }

    /// <summary>
    /// The active profile's band gains, and no excitation: no audio is analysed.
    /// </summary>
    public VisualizationData GetVisualizationData()
    {
      return Read(() => new VisualizationData { Excitations = new float[BandCount], Gains = Profiles[activeProfile].Gains.ToArray() });
    }

    public MasterEnables GetTechnologyMasterEnables()
    {
      return (MasterEnables)1023;
    }

    public string GetCustomProfileName(int profileId)
    {
      return Read(() => CustomProfileNames[profileId - 4]);
    }

    public void SetCustomProfileName(int profileId, string name)
    {
      FentetiaGateway[] listeners;
      lock (LockObject)
      {
        if (CustomProfileNames[profileId - 4] == name)
        {
          return;
        }

        CustomProfileNames[profileId - 4] = name;
        listeners = Instances.ToArray();
      }

      foreach (var gateway in listeners)
      {
        var handler = gateway.CustomProfilesChanged;
        if (handler != null)
        {
          handler(gateway, EventArgs.Empty);
        }
      }
    }

    private static T Read<T>(Func<T> read)
    {
      lock (LockObject)
      {
        return read();
      }
    }

    private static void SetActiveProfile(int profileId)
    {
      if (!Profiles.ContainsKey(profileId))
      {
        throw new ArgumentOutOfRangeException("profileId", profileId, "No such profile.");
      }

      activeProfile = profileId;
    }

    /// <summary>
    /// Applies a change to the driver's state, then raises on every instance the events
    /// of the values that it really changed.
    /// </summary>
    private static void Change(Action change)
    {
      State before;
      State after;
      FentetiaGateway[] listeners;
      lock (LockObject)
      {
        before = new State();
        change();
        after = new State();
        listeners = Instances.ToArray();
      }

      foreach (var gateway in listeners)
      {
        if (before.Enabled != after.Enabled)
        {
          Raise(gateway.EnableStateChanged, gateway, new EnableStateChangedEventArgs(after.Enabled));
        }

        if (before.Profile != after.Profile)
        {
          Raise(gateway.ActiveProfileChanged, gateway, new ActiveProfileChangedEventArgs(after.Profile));
        }

        if (before.Dirty != after.Dirty)
        {
          Raise(gateway.ProfileDirtyStateChanged, gateway, new ProfileDirtyStateChangedEventArgs(after.Dirty));
        }

        if (before.EQDirty != after.EQDirty)
        {
          Raise(gateway.ProfileEQDirtyStateChanged, gateway, new ProfileEQDirtyStateChangedEventArgs(after.EQDirty));
        }

        if (before.Equalizer != after.Equalizer)
        {
          Raise(gateway.IsIntelligentEqualizerEnabledChanged, gateway, new IEQStateChangedEventArgs(after.Equalizer));
        }
      }
    }

    private static void Raise<T>(EventHandler<T> handler, object sender, T args)
    {
      if (handler != null)
      {
        handler(sender, args);
      }
    }

    /// <summary>
    /// One profile's settings; the defaults are off and flat.
    /// </summary>
    private sealed class Profile
    {
      public readonly float[] Gains = new float[BandCount];

      public int Equalizer;

      public bool IsEQDirty
      {
        get { return this.Gains.Any(gain => gain != 0); }
      }

      public bool IsDirty
      {
        get { return (this.Equalizer != 0) || this.IsEQDirty; }
      }
    }

    /// <summary>
    /// What the driver's events report, read when made; made under the lock.
    /// </summary>
    private sealed class State
    {
      public readonly int Profile = activeProfile;
      public readonly bool Enabled = isEnabled;
      public readonly int Equalizer = Profiles[activeProfile].Equalizer;
      public readonly bool Dirty = Profiles[activeProfile].IsDirty;
      public readonly bool EQDirty = Profiles[activeProfile].IsEQDirty;
    }
  }
}
