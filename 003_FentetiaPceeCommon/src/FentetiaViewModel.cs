/*
 * Shared view-model base that mirrors an IFentetiaGateway. Properties read the gateway, gateway
 * events are forwarded into property changes, and a dispatcher timer polls visualization data into
 * 20 observable bars. Initialization builds the timer and bar collections, picks the SKU,
 * subscribes to gateway events, creates Profiles, reads the graphic-EQ range and builds the EQ
 * band items, then syncs the active profile. Editing an EQ band writes back to the gateway, and
 * profile selection flows both ways between Profiles and Gateway.ActiveProfile.
 */
namespace Fentetia.Pcee.Common
{
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Threading;
  using Fentetia.DDP.Controls_Desktop.GraphicEqualizer;
  using Fentetia.DDP.Controls_Desktop.Helpers;
  using Fentetia.Interop;

  /// <summary>
  /// Base view model over an IFentetiaGateway. The constructor runs OnInitializing and then
  /// OnInitialized. Subclasses supply RefreshProfiles.
  /// </summary>
  public abstract class FentetiaViewModel : ViewModel
  {
    public static class Sku
    {
      public const int DHT = 0;
      public const int DAA = 1;
    }

    /// <summary>
    /// Compared for exact equality in OnInitializing; a master-enables value that matches neither
    /// falls back to Sku.DHT.
    /// </summary>
    public const MasterEnables DHTSku = (MasterEnables)1023;
    public const MasterEnables DAASku = (MasterEnables)543;

    private readonly object lockObject = new object();

    protected int selectedSku;
    /// <summary>
    /// Read once from the gateway in OnInitializing. Conversions given a zero bound fall back to
    /// plus or minus this value, and the smoother reads it through a lambda, so it sees the current
    /// field value.
    /// </summary>
    private double GEQMaxRange;

    public IFentetiaGateway Gateway { get; private set; }

    public bool IsFentetiaInitialized { get; set; }

    public bool IsSelectorOpened { get; set; }

    public double RedLevel { get; set; }

    public double YellowLevel { get; set; }

    protected abstract void RefreshProfiles();

    #region Graphic EQ

    /// <summary>
    /// Any nonzero IntelligentEqualizer value reads as on; writing stores exactly 1 or 0.
    /// </summary>
    public bool GraphicEQOnOff
    {
      get { return Gateway.IntelligentEqualizer != 0; }
      set { Gateway.IntelligentEqualizer = value ? 1 : 0; }
    }

    public Visibility ConsumerAppVisibility { get; set; }

    public ObservableCollection<ObservableItem<double>> EQLevels { get; set; }
    public ObservableCollection<ObservableItem<double>> VisualizationValues { get; set; }
    public ObservableCollection<ObservableItem<double>> VisualizationGainValues { get; set; }
    public GraphicEqLevelsSmoother ControlEQLevels { get; set; }

    /// <summary>
    /// Depends on IsFentetiaEnabled, which is why that setter also raises this property.
    /// </summary>
    public bool IsEqualizerEditable
    {
      get { return IsFentetiaInitialized && GraphicEQOnOff && IsFentetiaEnabled; }
    }

    /// <summary>
    /// Builds one observable item per gateway band, in gateway order, with its gain mapped from
    /// -12..12 onto 0..100. The thresholds use a -12..36 scale: 18 gives (18+12)/48*100 = 62.5 and
    /// 24 gives 75.
    /// </summary>
    private void InitializeGraphicEqLevels()
    {
      this.EQLevels = new ObservableCollection<ObservableItem<double>>();
      YellowLevel = ConvertFromLevel(18f, -12.0, 36.0);
      RedLevel = ConvertFromLevel(24f, -12.0, 36.0);

      int index = 0;
      var levels = Gateway.GetGraphicEqualizer();

      foreach (var level in levels)
      {
        var item = new ObservableItem<double>(index) { Value = ConvertFromLevel(level.Gain, -12, 12) };
        // On each change the handler looks up the item's current index, reloads the whole band
        // array from the gateway, and writes it back only when the converted gain differs, so an
        // unchanged value causes no gateway write. Items no longer in EQLevels are ignored, and
        // IsEQDirty is raised in either case.
        item.PropertyChanged += (s, e) =>
        {
          if (EQLevels.IndexOf(item) != -1)
          {
            EqualizerValue[] values = Gateway.GetGraphicEqualizer();
            if (values[EQLevels.IndexOf(item)].Gain != ConvertToLevel(item.Value, -12, 12))
            {
              values[EQLevels.IndexOf(item)].Gain = ConvertToLevel(item.Value, -12, 12);
              Gateway.SetGraphicEqualizer(values);
            }

            RaiseChanged(() => this.IsEQDirty);
          }
        };

        EQLevels.Add(item);
        index++;
      }

      // Needs VisualizationGainValues, so SetupVisualizationTimer must already have run, as it
      // does in OnInitializing.
      this.ControlEQLevels = new GraphicEqLevelsSmoother(this.VisualizationGainValues, this.EQLevels, () => GEQMaxRange);
    }

    /// <summary>
    /// Maps a value on minRange..maxRange linearly onto 0..100 and clamps. With -12..12, gain 6
    /// gives (6+12)/24*100 = 75, and gain 20 gives about 133, which clamps to 100. A bound passed
    /// as exactly 0 always means the GEQ range instead.
    /// </summary>
    private double ConvertFromLevel(float value, double minRange = 0, double maxRange = 0)
    {
      if (minRange == 0) //failsafe
      minRange = -GEQMaxRange;
      if (maxRange == 0) //failsafe
      maxRange = GEQMaxRange;
      double delta = maxRange - minRange;

      var result = (value - minRange) / delta * 100;
      return Math.Min(Math.Max(0, result), 100);
    }

    /// <summary>
    /// Inverse of ConvertFromLevel, clamped to the range: with -12..12, 75 gives 75/100*24-12 = 6.
    /// </summary>
    private float ConvertToLevel(double value, double minRange = 0, double maxRange = 0)
    {
      if (minRange == 0) //failsafe
      minRange = -GEQMaxRange;
      if (maxRange == 0) //failsafe
      maxRange = GEQMaxRange;

      var delta = maxRange - minRange;
      var result = value / 100 * delta + minRange;
      return (float)(Math.Min(maxRange, Math.Max(minRange, result)));
    }

    public DispatcherTimer VisualizationTimer { get; set; }

    /// <summary>
    /// The tick interval is the gateway sampling period but never under 50 ms: a period of 20 gives
    /// 50 ms, and 100 gives 100 ms.
    /// </summary>
    private void SetupVisualizationTimer()
    {
      CreateVisualizationValuesCollections();
      int timerLimit = Gateway.GetVisualizationSamplingPeriod();
      VisualizationTimer = new DispatcherTimer()
      {
        Interval = TimeSpan.FromMilliseconds(Math.Max(timerLimit, 50))
      };
      VisualizationTimer.Tick += delegate(object s, EventArgs e)
      {
        // Data is fetched on every tick, even when nothing is updated. The loops read 20 entries,
        // so Excitations and Gains need at least 20, matching the 20 items
        // CreateVisualizationValuesCollections makes.
        VisualizationData data = Gateway.GetVisualizationData();
        if (IsFentetiaInitialized && IsSelectorOpened)
        {
          // After IsSelectorOpened is set, the next tick writes each item to zero before its
          // converted value and then clears the flag, so later ticks take the plain path.
          for (int index = 0; index < 20; index++)
          {
            this.VisualizationValues[index].Value = 0;
            this.VisualizationGainValues[index].Value = 0;
            this.VisualizationValues[index].Value = ConvertFromLevel(data.Excitations[index], -12, 36);
            this.VisualizationGainValues[index].Value = ConvertFromLevel(data.Gains[index], -12, 36);
          }
          IsSelectorOpened = false;
        }
        else
        {
          if (IsFentetiaInitialized)
            for (int index = 0; index < 20; index++)
            {
              this.VisualizationValues[index].Value = ConvertFromLevel(data.Excitations[index], -12, 36);
              this.VisualizationGainValues[index].Value = ConvertFromLevel(data.Gains[index], -12, 36);
            }
        }

        this.ControlEQLevels.TryToNormalizeDeltas();
      };
    }

    /// <summary>
    /// Replaces both collections with 20 fresh items indexed 0 to 19; anything still holding the
    /// earlier collections keeps the old objects.
    /// </summary>
    public void CreateVisualizationValuesCollections()
    {
      VisualizationValues = new ObservableCollection<ObservableItem<double>>();
      VisualizationGainValues = new ObservableCollection<ObservableItem<double>>();

      for (int index = 0; index < 20; index++)
      {
        VisualizationValues.Add(new ObservableItem<double>(index));
        VisualizationGainValues.Add(new ObservableItem<double>(index));
      }
    }
    #endregion

    /// <summary>
    /// The virtual hooks run here, so a subclass override executes before the subclass constructor
    /// body has run.
    /// </summary>
    public FentetiaViewModel(IFentetiaGateway gateway)
    {
      Gateway = gateway;

      this.OnInitializing();
      this.OnInitialized();
    }

    protected virtual void OnInitializing()
    {
      // Must come before anything touches IsFentetiaEnabled's setter, which starts the timer and
      // writes the visualization collections.
      SetupVisualizationTimer();
      // Starts polling at once if the gateway already reports enabled; otherwise the
      // IsFentetiaEnabled setter starts it later.
      if (IsFentetiaEnabled)
      {
        VisualizationTimer.Start();
      }

      MasterEnables systemMasterEnables = Gateway.GetTechnologyMasterEnables();
      switch (systemMasterEnables)
      {
        case FentetiaViewModel.DAASku:
          this.selectedSku = Sku.DAA;
          break;

        case FentetiaViewModel.DHTSku:
          this.selectedSku = Sku.DHT;
          break;

        default:
          this.selectedSku = Sku.DHT;
          break;
      }

      this.Gateway.EnableStateChanged += this.OnApiEnableStateChanged;
      this.Gateway.ActiveProfileChanged += this.OnApiActiveProfileChanged;
      this.Gateway.ProfileDirtyStateChanged += this.OnApiProfileDirtyStateChanged;
      this.Gateway.ProfileEQDirtyStateChanged += this.OnApiProfileEQDirtyStateChanged;
      this.Gateway.IsIntelligentEqualizerEnabledChanged += this.OnApiIEQStateChanged;

      // Must exist before the PropertyChanged hook and OnInitialized use it.
      this.Profiles = new ProfilesViewModel();

      this.IsFentetiaInitialized = true;

      // Read before InitializeGraphicEqLevels, so zero-bound conversions and the smoother see the
      // real range.
      GEQMaxRange = Gateway.GetGEQRangeMax();

      this.Profiles.PropertyChanged += this.OnProfilesPropertyChanged;
      this.RefreshProfiles();
      Gateway.CustomProfilesChanged += delegate { this.RefreshProfiles(); };

      InitializeGraphicEqLevels();
    }

    /// <summary>
    /// Aligns Profiles with the gateway's active profile. If they differ, setting the id reaches
    /// OnActiveProfileChanged through Profiles' notification, OnProfilesPropertyChanged and
    /// OnProfileSelected. If they already match no notification occurs, so it is called directly.
    /// </summary>
    protected virtual void OnInitialized()
    {
      int activeProfileId = this.Gateway.ActiveProfile;
      if (this.Profiles.ActiveProfileId != activeProfileId)
      {
        this.Profiles.ActiveProfileId = this.Gateway.ActiveProfile;
      }
      else
      {
        this.OnActiveProfileChanged();
      }
    }

    public bool IsFentetiaEnabled
    {
      get
      {
        return this.Gateway.IsFentetiaEnabled;
      }
      // Writes the gateway only on a real change, then acts on the state the gateway reports:
      // polling starts, or it stops and all 20 bars are zeroed so the display clears. Gateway
      // events also arrive here through OnApiEnableStateChanged.
      set
      {
        if (this.Gateway.IsFentetiaEnabled != value)
        {
          this.Gateway.IsFentetiaEnabled = value;
        }
        if (IsFentetiaEnabled)
        {
          VisualizationTimer.Start();
        }
        else if (!IsFentetiaEnabled)
        {
          VisualizationTimer.Stop();
          for (int index = 0; index < 20; index++)
          {
            VisualizationValues[index].Value = 0;
            VisualizationGainValues[index].Value = 0;
          }
        }
        RaiseChanged(() => this.IsFentetiaEnabled);
        RaiseChanged(() => this.IsEqualizerEditable);
      }
    }

    public bool IsDHTSku
    {
      get
      {
        return true;
      }
    }

    public bool IsDAASku
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The setter never writes to the gateway; it only raises a change so bindings re-read the
    /// gateway value. IsEQDirty, IsIEQManual, IsInDemoMode and IsNotInDemoMode follow the same
    /// pattern.
    /// </summary>
    public bool IsProfileDirty
    {
      get
      {
        return this.Gateway.IsProfileDirty;
      }
      set
      {
        if (value != this.Gateway.IsProfileDirty)
        {
          value = this.Gateway.IsProfileDirty;
        }
        RaiseChanged(() => this.IsProfileDirty);
      }
    }

    public bool IsProfileIdDirty(int profileId)
    {
      return this.Gateway.IsProfileIdDirty(profileId);
    }

    public bool IsEQDirty
    {
      get
      {
        return this.Gateway.IsEQDirty;
      }
      set
      {
        if (value != this.Gateway.IsEQDirty)
        {
          value = this.Gateway.IsEQDirty;
        }
        RaiseChanged(() => this.IsEQDirty);
      }
    }

    /// <summary>
    /// True only when IntelligentEqualizer is exactly 1, whereas GraphicEQOnOff treats any nonzero
    /// value as on.
    /// </summary>
    public bool IsIEQManual
    {
      get
      {
        return this.Gateway.IntelligentEqualizer == 1;
      }
      set
      {
        if (value != IsIEQManual)
        {
          value = IsIEQManual;
        }
        RaiseChanged(() => this.IsIEQManual);
      }
    }

    public bool IsInDemoMode
    {
      get
      {
        return this.Gateway.IsInDemoMode;
      }
      set
      {
        if (value != this.IsInDemoMode)
        {
          value = this.IsInDemoMode;
        }
        RaiseChanged(() => this.IsInDemoMode);
      }
    }

    public bool IsNotInDemoMode
    {
      get
      {
        return !this.Gateway.IsInDemoMode;
      }
      set
      {
        if (value != this.IsNotInDemoMode)
        {
          value = this.IsNotInDemoMode;
        }
        RaiseChanged(() => this.IsNotInDemoMode);
      }
    }

    public int VisualizationSamplingPeriod
    {
      get
      {
        return Gateway.VisualizationSamplingPeriod;
      }
    }

    public ProfilesViewModel Profiles { get; private set; }

    public VisualizationData GetVisualizationData()
    {
      return this.Gateway.GetVisualizationData();
    }

    /// <summary>
    /// Gateway events go through the view-model setters, so notifications and timer handling stay
    /// in one place.
    /// </summary>
    private void OnApiEnableStateChanged(object sender, EnableStateChangedEventArgs e)
    {
      IsFentetiaEnabled = e.Value;
    }

    private void OnApiProfileDirtyStateChanged(object sender, ProfileDirtyStateChangedEventArgs e)
    {
      IsProfileDirty = e.Value;
    }

    private void OnApiProfileEQDirtyStateChanged(object sender, ProfileEQDirtyStateChangedEventArgs e)
    {
      IsEQDirty = e.Value;
    }

    /// <summary>
    /// Setting the Profiles id may already reach OnActiveProfileChanged via
    /// OnProfilesPropertyChanged, and it is then called again directly, so overrides can run more
    /// than once per change.
    /// </summary>
    private void OnApiActiveProfileChanged(object sender, ActiveProfileChangedEventArgs e)
    {
      this.Profiles.ActiveProfileId = e.Value;
      this.OnActiveProfileChanged();
    }

    private void OnApiIEQStateChanged(object sender, IEQStateChangedEventArgs e)
    {
      IsIEQManual = e.Value == 1;
    }

    /// <summary>
    /// The base only raises a change with null in place of a single property name; overrides that
    /// call it keep that refresh.
    /// </summary>
    public virtual void OnActiveProfileChanged()
    {
      this.RaiseChanged(null);
    }

    /// <summary>
    /// Any Profiles property change, not only ActiveProfileId, is treated as selecting the current
    /// id.
    /// </summary>
    private void OnProfilesPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      this.OnProfileSelected(this.Profiles.ActiveProfileId);
    }

    /// <summary>
    /// The gateway is written only when its value differs, so a selection that came from the
    /// gateway is not sent back; the notification runs in both cases.
    /// </summary>
    protected virtual void OnProfileSelected(int newProfileId)
    {
      if (this.Gateway.ActiveProfile != newProfileId)
      {
        this.Gateway.ActiveProfile = newProfileId;
      }
      this.OnActiveProfileChanged();
    }

    /// <summary>
    /// True only for ids 4 and 5, the Custom1 and Custom2 entries in ProfilesViewModel; 3 and 6
    /// give false.
    /// </summary>
    protected static bool IsCustomProfile(int profileId)
    {
      return (profileId >= 4) && (profileId < 6);
    }
  }
}
