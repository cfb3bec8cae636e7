using Fentetia.Interop;
using Fentetia.Pcee.Common;

namespace Fentetia.Pcee.Editor
{
    /// <summary>
    /// The editor's view model: the two custom profiles named by the driver, and the intelligent
    /// equalizer.
    /// </summary>
    public class EditorViewModel : FentetiaViewModel
    {
        public EditorViewModel(IFentetiaGateway gateway)
            : base(gateway)
        {
            this.IntelligentEqualizer = new IntelligentEqualizerViewModel(
                () => this.Gateway.IntelligentEqualizer,
                value => this.Gateway.IntelligentEqualizer = value,
                () => this.GraphicEQOnOff,
                value => this.GraphicEQOnOff = value);
            this.IntelligentEqualizer.Refresh();
            this.Gateway.IsIntelligentEqualizerEnabledChanged += (s, e) =>
            {
                this.IntelligentEqualizer.Refresh();
                this.RaiseChanged(() => this.IsEqualizerEditable);
            };
        }

        public IntelligentEqualizerViewModel IntelligentEqualizer { get; private set; }

        /// <summary>
        /// The base constructor calls this before IntelligentEqualizer exists.
        /// </summary>
        public override void OnActiveProfileChanged()
        {
            base.OnActiveProfileChanged();
            if (this.IntelligentEqualizer != null)
            {
                this.IntelligentEqualizer.Refresh();
            }
        }

        /// <summary>
        /// Names custom profiles 4 and 5 from the driver and puts them in the custom list once.
        /// </summary>
        protected override void RefreshProfiles()
        {
            foreach (var profile in new[] { this.Profiles.Custom1, this.Profiles.Custom2 })
            {
                profile.Name = this.Gateway.GetCustomProfileName(profile.Id);
                if (!this.Profiles.CustomProfiles.Contains(profile))
                {
                    this.Profiles.Add(profile);
                }
            }
        }
    }
}
