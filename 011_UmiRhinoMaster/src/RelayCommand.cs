/*
 * ICommand that forwards Execute and CanExecute to delegates; the parameterless constructors wrap
 * their delegates to ignore the command parameter, and an omitted canExecute always returns true.
 */
namespace Umi.RhinoMaster;

using System;
using System.Windows.Input;

public class RelayCommand : ICommand
{
  #region Private Members
  private Action<object>         action;
  private Func<object, bool>     canExecute;
  #endregion

  #region Constructors
  public RelayCommand(Action action) : this(action, () => true)
  { }

  public RelayCommand(Action<object> action) : this(action, _ => true)
  { }

  public RelayCommand(Action action, Func<bool> canExecute)
    : this(_ => action(), _ => canExecute())
  { }

  public RelayCommand(Action<object> action, Func<object, bool> canExecute)
  {
      this.action     = action;
      this.canExecute = canExecute;
  }
  #endregion

  #region ICommand Members
  /// <summary>
  /// Handlers are attached to WPF's CommandManager.RequerySuggested, so CanExecute is re-queried
  /// whenever WPF suggests a requery rather than on an explicit raise.
  /// </summary>
  public event EventHandler CanExecuteChanged
  {
    add    => CommandManager.RequerySuggested += value;
    remove => CommandManager.RequerySuggested -= value;
  }

  public bool CanExecute(object parameter) => canExecute(parameter);
  public void Execute(object parameter)    => action(parameter);
  #endregion
}
