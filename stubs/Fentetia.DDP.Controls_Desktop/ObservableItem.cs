// Stand-in for the maker's control library, which can't be had: an observable value of one item
// of a list, such as one equalizer band.
namespace Fentetia.DDP.Controls_Desktop.Helpers
{
  using System.Collections.Generic;
  using System.ComponentModel;

  public class ObservableItem<T> : INotifyPropertyChanged
  {
    private T value;

    /// <summary>
    /// The index is the item's place in its list; nothing reads it back.
    /// </summary>
    public ObservableItem(int index)
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public T Value
    {
      get
      {
        return this.value;
      }
      set
      {
        if (!EqualityComparer<T>.Default.Equals(this.value, value))
        {
          this.value = value;
          var handler = this.PropertyChanged;
          if (handler != null)
          {
            handler(this, new PropertyChangedEventArgs("Value"));
          }
        }
      }
    }
  }
}
