namespace Fentetia.Pcee.Common
{
  using System;
  using System.ComponentModel;
  using System.Linq.Expressions;

  /// <summary>
  /// Base of the view models: raises PropertyChanged by property expression or by name.
  /// </summary>
  public abstract class ViewModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises PropertyChanged with the name of the property in the expression, such as
    /// () => this.Name.
    /// </summary>
    protected void RaiseChanged<T>(Expression<Func<T>> propertyExpression)
    {
      this.RaiseChanged(((MemberExpression)propertyExpression.Body).Member.Name);
    }

    /// <summary>
    /// A null name means that every property has changed.
    /// </summary>
    protected void RaiseChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
