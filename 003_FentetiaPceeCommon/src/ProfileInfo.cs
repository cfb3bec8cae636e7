/*
 * A selectable profile with a fixed id, a display name and an active flag. Name and IsActive raise
 * change notifications only when the value actually changes, which is what ProfilesViewModel
 * reacts to when it flips active flags.
 */
namespace Fentetia.Pcee.Common
{
  using System.Globalization;

  public class ProfileInfo : ViewModel
  {
    private string name;
    private bool isActive;

    public ProfileInfo(int id)
    {
      Id = id;
    }

    public int Id { get; private set; }
    
    public string Name
    {
      get
      {
        return name;
      }
      set
      {
        if (name != value)
        {
          name = value;
          RaiseChanged(() => Name);
        }
      }
    }
    
    /// <summary>
    /// Ids 0 to 3 give null; id 4 gives "P1" and id 5 gives "P2".
    /// </summary>
    public string ShortName
    {
      get
      {
        // Custom profiles get a short name of the form PX.
        if (Id <= 3)
        {
          return null;
        }

        return string.Format(CultureInfo.InvariantCulture, "P{0}", Id - 3);
      }
    }

    public bool IsActive
    {
      get
      {
        return isActive;
      }
      set
      {
        if (isActive != value)
        {
          isActive = value;
          RaiseChanged(() => IsActive);
        }
      }
    }
  }
}
