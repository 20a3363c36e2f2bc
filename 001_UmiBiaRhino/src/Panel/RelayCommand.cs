/*
 * Wraps two delegates as a WPF command: CanExecute and Execute ignore their parameter and only
 * call canExecute and execute.
 */
using System;
using System.Windows.Input;

namespace Umi.Bia.Rhino.Panel
{
    public class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Handlers go to CommandManager.RequerySuggested, so WPF rechecks CanExecute whenever it
        /// suggests a requery, with no signal from this command.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public bool CanExecute(object parameter) => canExecute();

        public void Execute(object parameter) => execute();
    }
}
