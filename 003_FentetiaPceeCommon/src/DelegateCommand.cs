namespace Fentetia.Pcee.Common
{
  using System;
  using System.Windows.Input;

  /// <summary>
  /// A command that runs an action with its parameter. It can always execute.
  /// </summary>
  public class DelegateCommand<T> : ICommand
  {
    private readonly Action<T> execute;

    public DelegateCommand(Action<T> execute)
    {
      this.execute = execute;
    }

    /// <summary>
    /// Never raised: the command can always execute.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add { }
      remove { }
    }

    public bool CanExecute(object parameter)
    {
      return true;
    }

    public void Execute(object parameter)
    {
      this.execute((T)parameter);
    }
  }
}
