// Stand-in for the audio driver's gateway: the driver is a device that is not here. Only the
// members that the programs call are declared.
namespace Fentetia.Interop
{
  using System;

  public interface IFentetiaGateway
  {
    event EventHandler<EnableStateChangedEventArgs> EnableStateChanged;

    event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged;

    event EventHandler<ProfileDirtyStateChangedEventArgs> ProfileDirtyStateChanged;

    event EventHandler<ProfileEQDirtyStateChangedEventArgs> ProfileEQDirtyStateChanged;

    event EventHandler<IEQStateChangedEventArgs> IsIntelligentEqualizerEnabledChanged;

    event EventHandler CustomProfilesChanged;

    int ActiveProfile { get; set; }

    bool IsFentetiaEnabled { get; set; }

    /// <summary>
    /// The active profile's equalizer: 0 off, 1 manual graphic EQ, 2 Open, 3 Rich, 4 Focused.
    /// </summary>
    int IntelligentEqualizer { get; set; }

    bool IsInDemoMode { get; }

    bool IsProfileDirty { get; }

    bool IsEQDirty { get; }

    int VisualizationSamplingPeriod { get; }

    void SetDemoProfileAndEnable(int profile, bool enable);

    void RevertFromDemoMode();

    void ForceRevertFromDemoMode();

    bool IsProfileIdDirty(int profileId);

    EqualizerValue[] GetGraphicEqualizer();

    void SetGraphicEqualizer(EqualizerValue[] values);

    float GetGEQRangeMax();

    int GetVisualizationSamplingPeriod();

    VisualizationData GetVisualizationData();

    MasterEnables GetTechnologyMasterEnables();

    string GetCustomProfileName(int profileId);

    void SetCustomProfileName(int profileId, string name);
  }
}
