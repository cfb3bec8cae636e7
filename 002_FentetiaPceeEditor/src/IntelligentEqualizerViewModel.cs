/*
 * Presents the intelligent equalizer presets as a fixed list of four entries and keeps their
 * active flags in step with the current preset id. The base class reads and writes that id through
 * delegates. Whenever a Value change, or a change with no property name, is announced, the handler
 * marks the preset with the matching Id as active, clears the rest and copies its title to
 * ActivePresetTitle. The ChangeValue command lets a view select a preset by passing its Id.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Fentetia.Pcee.Common;

namespace Fentetia.Pcee.Editor
{
    public class IntelligentEqualizerViewModel : TechnologyViewModel<int>
    {
        #region Constructor/Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="getter">Function to return current IEQ preset</param>
        /// <param name="setter">Action to set IEQ preset</param>
        /// <param name="isEnabledGetter">Function that returns whether the equalizer is enabled</param>
        /// <param name="isEnabledSetter">Action that sets whether the equalizer is enabled</param>
        public IntelligentEqualizerViewModel(Func<int> getter, Action<int> setter, Func<bool> isEnabledGetter, Action<bool> isEnabledSetter)
            : base(getter, setter, isEnabledGetter, isEnabledSetter)
        {
            // List order, not Id order, sets the sequence: Manual has Id 1 but comes last. Ids
            // must match the values the getter returns, or no preset becomes active.
            this.Presets = new System.Collections.Generic.List<IntelligentEqPreset>
            {
                new IntelligentEqPreset(
                2,
                Fentetia.Pcee.Common.Properties.Resources.IDS_OPEN,
                Fentetia.Pcee.Common.Properties.Resources.IDS_HELP_IEQ_OPEN_TEXT,
                "/ddpe;component/Resources/IEQ/IEQ_DS1PC/Open.png"),

                new IntelligentEqPreset(
                3,
                Fentetia.Pcee.Common.Properties.Resources.IDS_RICH,
                Fentetia.Pcee.Common.Properties.Resources.IDS_HELP_IEQ_RICH_TEXT,
                "/ddpe;component/Resources/IEQ/IEQ_DS1PC/Rich.png"),

                new IntelligentEqPreset(
                4,
                Fentetia.Pcee.Common.Properties.Resources.IDS_FOCUSED,
                Fentetia.Pcee.Common.Properties.Resources.IDS_HELP_IEQ_FOCUSED_TEXT,
                "/ddpe;component/Resources/IEQ/IEQ_DS1PC/Focused.png"),

                new IntelligentEqPreset(
                1,
                Fentetia.Pcee.Common.Properties.Resources.IDS_MANUAL,
                Fentetia.Pcee.Common.Properties.Resources.IDS_HELP_GEQ_TEXT,
                "/ddpe;component/Resources/IEQ/IEQ_DS1PC/Manual.png"),
            };

            // The command parameter is a preset Id; assigning it through Value runs the setter and
            // the active-preset update in turn.
            ChangeValue = new DelegateCommand<int>(e => this.Value = e);
            // Only later notifications run the handler, so no preset is active and the title stays
            // empty until the first Value change is announced.
            this.PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Properties

        private string activePresetTitle = "";
        /// <summary>
        /// Guards the preset loop in OnPropertyChanged.
        /// </summary>
        private object lockObject = new object();


        public System.Collections.Generic.IList<IntelligentEqPreset> Presets
        {
            get;
            private set;
        }

        public System.Windows.Input.ICommand ChangeValue
        {
            get;
            private set;
        }

        public string ActivePresetTitle
        {
            get
            {
                return activePresetTitle;
            }
            set
            {
                if (activePresetTitle != value)
                {
                    activePresetTitle = value;
                    RaiseChanged(() => ActivePresetTitle);
                }
            }
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Called when the Value property is changed.
        /// Updates the selected preset.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Value")
            {
                // Read once so every preset is compared with the same id: 3 marks Rich active,
                // clears the others and takes Rich's title; an id with no match clears every flag
                // and keeps the previous title.
                int value = this.Value;

                lock (lockObject)
                {
                    // Loops over a copy of the list.
                    foreach (var preset in Presets.ToList())
                    {
                        preset.IsActive = (preset.Id == value);

                        if (preset.Id == value)
                        {
                            this.ActivePresetTitle = preset.Title;
                        }
                    }
                }
            }
        }

        #endregion

        public class IntelligentEqPreset : ViewModel
        {
            private bool isActive;

            public IntelligentEqPreset(int id, string title, string description, string icon)
            {
                Id = id;
                Title = title;
                Description = description;
                Icon = icon;
            }

            public int Id
            {
                get;
                private set;
            }

            public string Title
            {
                get;
                private set;
            }

            public string Description
            {
                get;
                private set;
            }

            public string Icon
            {
                get;
                private set;
            }

            /// <summary>
            /// Settable only within the assembly, and notifies only on a real change, so marking
            /// the same preset active again raises nothing.
            /// </summary>
            public bool IsActive
            {
                get
                {
                    return isActive;
                }
                internal set
                {
                    if (isActive != value)
                    {
                        isActive = value;
                        RaiseChanged(() => IsActive);
                    }
                }
            }

            /// <summary>
            /// Built from Icon by inserting _Selected before the extension, e.g. .../Rich.png
            /// becomes .../Rich_Selected.png.
            /// </summary>
            public string SelectedIcon
            {
                get
                {
                    return Icon.Replace(".png", "_Selected.png");
                }
            }
        }
    }
}
