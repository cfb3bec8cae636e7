// Stand-in for the audio driver's gateway: the driver is a device that is not here. Like the
// driver, it keeps one state for the whole machine: every process shares it through the plain-text
// file FentetiaGateway.state in the user's temp folder. It analyses no audio.
namespace Fentetia.Interop
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.IO;
  using System.Linq;
  using System.Threading;

  /// <summary>
  /// Every instance works on the one driver state of the machine and, until disposed, hears every
  /// change of it, raised only when a value really changes: a change made in this process at once,
  /// one made by another process within a sampling period.
  /// </summary>
  public class FentetiaGateway : IFentetiaGateway, IDisposable
  {
    private const int BandCount = 20;
    private const float GEQRangeMax = 12;

    private static readonly string StatePath = Path.Combine(Path.GetTempPath(), "FentetiaGateway.state");

    /// <summary>
    /// Held across processes while the state file is read or written.
    /// </summary>
    private static readonly Mutex FileLock = new Mutex(false, "FentetiaGatewayState");

    /// <summary>
    /// Guards the instances and keeps this process's events in order.
    /// </summary>
    private static readonly object LockObject = new object();
    private static readonly List<FentetiaGateway> Instances = new List<FentetiaGateway>();

    /// <summary>
    /// The six user profiles and the four demo profiles 224 to 227. This and the fields below hold
    /// the state as this process last read or wrote it, and are used under FileLock alone.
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

    /// <summary>
    /// The state while no file holds one; made from the defaults above, so it must follow them.
    /// </summary>
    private static readonly string[] Defaults = Lines();

    /// <summary>
    /// Where another process's changes are raised: the window's dispatcher, or the timer's thread.
    /// </summary>
    private readonly SynchronizationContext context = SynchronizationContext.Current;
    private readonly Timer timer;
    private State reported;

    public FentetiaGateway()
    {
      lock (LockObject)
      {
        this.reported = Read(() => new State());
        Instances.Add(this);
      }

      this.timer = new Timer(this.OnTimer, null, this.VisualizationSamplingPeriod, this.VisualizationSamplingPeriod);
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
      this.timer.Dispose();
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
      Change(() => CustomProfileNames[profileId - 4] = name);
    }

    /// <summary>
    /// Reads the file's state, or the defaults where there is none, under the lock that holds
    /// across processes.
    /// </summary>
    private static T Read<T>(Func<T> read)
    {
      try
      {
        FileLock.WaitOne();
      }
      catch (AbandonedMutexException)
      {
        // A process ended while it held the lock, which this thread now holds.
      }

      try
      {
        Load(File.Exists(StatePath) ? File.ReadAllLines(StatePath) : Defaults);
        return read();
      }
      finally
      {
        FileLock.ReleaseMutex();
      }
    }

    /// <summary>
    /// The state as lines: the active profile, the enable state, demo mode, the profile and enable
    /// state to go back to, the two custom names, then for each profile its id, equalizer and gains.
    /// </summary>
    private static string[] Lines()
    {
      var lines = new List<string>
      {
        activeProfile.ToString(CultureInfo.InvariantCulture), isEnabled.ToString(), isInDemoMode.ToString(),
        profileBeforeDemo.ToString(CultureInfo.InvariantCulture), enabledBeforeDemo.ToString(),
      };
      lines.AddRange(CustomProfileNames);
      lines.AddRange(Profiles.Select(pair => string.Join(" ", new float[] { pair.Key, pair.Value.Equalizer }
        .Concat(pair.Value.Gains).Select(value => value.ToString("R", CultureInfo.InvariantCulture)))));
      return lines.ToArray();
    }

    private static void Load(string[] lines)
    {
      activeProfile = int.Parse(lines[0], CultureInfo.InvariantCulture);
      isEnabled = bool.Parse(lines[1]);
      isInDemoMode = bool.Parse(lines[2]);
      profileBeforeDemo = int.Parse(lines[3], CultureInfo.InvariantCulture);
      enabledBeforeDemo = bool.Parse(lines[4]);
      CustomProfileNames[0] = lines[5];
      CustomProfileNames[1] = lines[6];
      foreach (string line in lines.Skip(7))
      {
        float[] values = line.Split(' ').Select(value => float.Parse(value, CultureInfo.InvariantCulture)).ToArray();
        Profile profile = Profiles[(int)values[0]];
        profile.Equalizer = (int)values[1];
        Array.Copy(values, 2, profile.Gains, 0, BandCount);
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
    /// Applies a change to the driver's state and writes it back under the lock, then raises on
    /// every instance of this process the events of the values that changed since it last reported.
    /// </summary>
    private static void Change(Action change)
    {
      State now = Read(() =>
      {
        change();
        File.WriteAllLines(StatePath, Lines());
        return new State();
      });

      lock (LockObject)
      {
        foreach (var gateway in Instances.ToArray())
        {
          gateway.Report(now);
        }
      }
    }

    /// <summary>
    /// Every sampling period, looks for another process's change and raises it where this instance
    /// was made.
    /// </summary>
    private void OnTimer(object unused)
    {
      if (Read(() => new State()).SameAs(this.reported))
      {
        return;
      }

      if (this.context != null)
      {
        this.context.Post(delegate { this.Poll(); }, null);
      }
      else
      {
        this.Poll();
      }
    }

    private void Poll()
    {
      lock (LockObject)
      {
        if (Instances.Contains(this))
        {
          this.Report(Read(() => new State()));
        }
      }
    }

    /// <summary>
    /// Raises the events of the values that differ from those this instance last reported.
    /// </summary>
    private void Report(State now)
    {
      State before = this.reported;
      this.reported = now;
      if (before.Enabled != now.Enabled)
      {
        Raise(this.EnableStateChanged, this, new EnableStateChangedEventArgs(now.Enabled));
      }

      if (before.Profile != now.Profile)
      {
        Raise(this.ActiveProfileChanged, this, new ActiveProfileChangedEventArgs(now.Profile));
      }

      if (before.Dirty != now.Dirty)
      {
        Raise(this.ProfileDirtyStateChanged, this, new ProfileDirtyStateChangedEventArgs(now.Dirty));
      }

      if (before.EQDirty != now.EQDirty)
      {
        Raise(this.ProfileEQDirtyStateChanged, this, new ProfileEQDirtyStateChangedEventArgs(now.EQDirty));
      }

      if (before.Equalizer != now.Equalizer)
      {
        Raise(this.IsIntelligentEqualizerEnabledChanged, this, new IEQStateChangedEventArgs(now.Equalizer));
      }

      var handler = this.CustomProfilesChanged;
      if ((before.Names != now.Names) && (handler != null))
      {
        handler(this, EventArgs.Empty);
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
    /// What the driver's events report, read when made; made under FileLock.
    /// </summary>
    private sealed class State
    {
      public readonly int Profile = activeProfile;
      public readonly bool Enabled = isEnabled;
      public readonly int Equalizer = Profiles[activeProfile].Equalizer;
      public readonly bool Dirty = Profiles[activeProfile].IsDirty;
      public readonly bool EQDirty = Profiles[activeProfile].IsEQDirty;
      public readonly string Names = string.Join("\n", CustomProfileNames);

      public bool SameAs(State other)
      {
        return (this.Profile == other.Profile) && (this.Enabled == other.Enabled) && (this.Equalizer == other.Equalizer)
          && (this.Dirty == other.Dirty) && (this.EQDirty == other.EQDirty) && (this.Names == other.Names);
      }
    }
  }
}
