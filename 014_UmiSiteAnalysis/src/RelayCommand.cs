/*
 * Runs a parameterless action as an ICommand that is always enabled and ignores its parameter.
 */
using System;
using System.Windows.Input;

namespace Umi.SiteAnalysis;

public class RelayCommand : ICommand
{
    private readonly Action execute;

    public RelayCommand(Action execute) => this.execute = execute;

    /// <summary>
    /// Handlers are discarded, so it never fires.
    /// </summary>
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => execute();
}
