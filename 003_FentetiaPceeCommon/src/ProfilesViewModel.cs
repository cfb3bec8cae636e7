/*
 * Tracks the available profiles and which one is active. Six fixed profiles with ids 0 to 5 live
 * in allProfiles, and custom profiles are kept in a list sorted by id. ActiveProfileId is the
 * single selection: setting it updates every profile's IsActive, and a profile that becomes active
 * on its own pushes its id and name back through OnProfilePropertyChanged. One lock guards list
 * changes and the activation loop.
 */
namespace Fentetia.Pcee.Common
{
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Input;
  using Fentetia.Pcee.Common.Properties;
  using Resources = Fentetia.Pcee.Common.Properties.Resources;

  public class ProfilesViewModel : ViewModel
  {
    private IEnumerable<ProfileInfo> allProfiles;
    private readonly object lockObject = new object();
    private readonly ObservableCollection<ProfileInfo> customProfiles = new ObservableCollection<ProfileInfo>();
    /// <summary>
    /// -1 matches no profile, so none is active until an id is set.
    /// </summary>
    private int activeProfileId = -1;
    private string activeProfileName = "";

    public ProfilesViewModel()
    {
      // Any id is accepted; an id no profile has leaves every profile inactive.
      this.ChangeProfile = new DelegateCommand<int>(id =>
      {
        ActiveProfileId = id;
      });

      Movie = new ProfileInfo(0) { Name = Resources.IDS_MOVIE };
      Music = new ProfileInfo(1) { Name = Resources.IDS_MUSIC };
      Game = new ProfileInfo(2) { Name = Resources.IDS_GAME };
      Voice = new ProfileInfo(3) { Name = Resources.IDS_VOICE };
      Custom1 = new ProfileInfo(4) { Name = Resources.IDS_CUSTOM_1 };
      Custom2 = new ProfileInfo(5) { Name = Resources.IDS_CUSTOM_2 };
      Movie.PropertyChanged += this.OnProfilePropertyChanged;
      Music.PropertyChanged += this.OnProfilePropertyChanged;
      Game.PropertyChanged += this.OnProfilePropertyChanged;
      Voice.PropertyChanged += this.OnProfilePropertyChanged;
      Custom1.PropertyChanged += this.OnProfilePropertyChanged;
      Custom2.PropertyChanged += this.OnProfilePropertyChanged;

      allProfiles = new[] { Movie, Music, Game, Voice, Custom1, Custom2 };
    }

    public ProfileInfo Movie { get; private set; }
    public ProfileInfo Music { get; private set; }
    public ProfileInfo Game { get; private set; }
    public ProfileInfo Voice { get; private set; }
    public ProfileInfo Custom1 { get; private set; }
    public ProfileInfo Custom2 { get; private set; }

    /// <summary>
    /// Returns a new read-only wrapper on each call; it still reflects later additions to and
    /// removals from the underlying list.
    /// </summary>
    public ReadOnlyObservableCollection<ProfileInfo> CustomProfiles
    {
      get
      {
        return new ReadOnlyObservableCollection<ProfileInfo>(customProfiles);
      }
    }

    public ICommand ChangeProfile { get; private set; }

    /// <summary>
    /// Keeps the list sorted by inserting before the first entry whose id is equal or larger. For
    /// ids [4, 7], adding 5 finds 7 at index 1 and gives [4, 5, 7]. An equal id throws
    /// ArgumentException and leaves the list unchanged.
    /// </summary>
    public void Add(ProfileInfo profile)
    {
      lock (this.lockObject)
      {
        var existing = customProfiles.FirstOrDefault(p => p.Id >= profile.Id);
        if (existing != null)
        {
          if (existing.Id == profile.Id)
          {
            throw new System.ArgumentException("Duplicate key for custom profile", "profile.Id");
          }

          customProfiles.Insert(customProfiles.IndexOf(existing), profile);
        }
        else
        {
          customProfiles.Add(profile);
        }

        profile.PropertyChanged += this.OnProfilePropertyChanged;
      }

      // A profile that arrives already active takes over the selection; this happens after the
      // lock is released.
      if (profile.IsActive)
      {
        this.ActiveProfileId = profile.Id;
      }
    }

    /// <summary>
    /// First throws InvalidOperationException if no custom profile has the id. Unsubscribing before
    /// removal stops the removed profile from changing the selection afterwards.
    /// </summary>
    public void Remove(int profileId)
    {
      lock (this.lockObject)
      {
        var profile = CustomProfiles.First(x => x.Id == profileId);
        profile.PropertyChanged -= this.OnProfilePropertyChanged;
        customProfiles.Remove(profile);
      }
    }

    public int ActiveProfileId
    {
      get
      {
        return activeProfileId;
      }
      set
      {
        // The field is set before the loop. Each profile's IsActive change re-enters
        // OnProfilePropertyChanged, and this guard stops the recursion there. The six fixed
        // profiles and the custom list are updated.
        if (activeProfileId != value)
        {
          activeProfileId = value;
          lock (this.lockObject)
          {
            // Iterates a copy of both lists. IsActive changes re-enter this setter and take the
            // same lock on the same thread, which a Monitor lock allows.
            foreach (var p in allProfiles.Concat(customProfiles).ToList())
            {
              p.IsActive = (p.Id == value);
            }
          }

          RaiseChanged(() => ActiveProfileId);
        }
      }
    }

    /// <summary>
    /// Filled in by OnProfilePropertyChanged when a profile becomes active, so it follows
    /// ActiveProfileId through the IsActive notifications.
    /// </summary>
    public string ActiveProfileName
    {
      get
      {
        return activeProfileName;
      }
      set
      {
        if (activeProfileName != value)
        {
          activeProfileName = value;
          RaiseChanged(() => ActiveProfileName);
        }
      }
    }

    /// <summary>
    /// A null or empty property name is treated as possibly covering IsActive. Only a profile that
    /// becomes active acts; one that turns inactive is ignored, so the deactivation loop in
    /// ActiveProfileId leaves the selection alone.
    /// </summary>
    private void OnProfilePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (string.IsNullOrEmpty(e.PropertyName) || (e.PropertyName == "IsActive"))
      {
        ProfileInfo profile = (ProfileInfo)sender;
        if (profile.IsActive)
        {
          this.ActiveProfileId = profile.Id;
          this.ActiveProfileName = profile.Name;
        }
      }
    }
  }
}
