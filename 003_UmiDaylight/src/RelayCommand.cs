/*
 * ICommand that runs the given Action and ignores the parameter. CanExecute calls the supplied
 * predicate, which is always true with the single-argument constructor. Listeners hear of changes
 * only when RaiseCanExecuteChanged is called.
 */
using System;
using System.Windows.Input;

namespace Umi.Daylight
{
	public class RelayCommand : ICommand
	{
		private Action execute;
		private Func<bool> canExecute;
		public RelayCommand(Action execute)
		{
			this.execute = execute;
			canExecute = () => true;
		}

		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return canExecute();
		}

		public void Execute(object parameter)
		{
			execute();
		}

		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, new EventArgs());
		}
	}
}
