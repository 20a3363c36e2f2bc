/*
 * Backs a prompt that asks for a name prefix. The view binds Prefix and the OK and Cancel
 * commands, and the outcome is signalled by setting DialogResult, which raises PropertyChanged for
 * the view to react to.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Umi.RhinoMaster.ViewModels
{
    public class MultinamePromptViewModel : INotifyPropertyChanged
    {
        private bool? dialogResult;
        private string prefix;

        public MultinamePromptViewModel()
        {
            this.PropertyChanged += (s, e) => { };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CancelCommand =>
            new RelayCommand(() => this.DialogResult = false);

        /// <summary>
        /// OK is enabled only while Prefix is neither null nor empty, and a new command object is
        /// built on every read of this property.
        /// </summary>
        public ICommand OkCommand =>
            new RelayCommand(() => this.DialogResult = true, () => !String.IsNullOrEmpty(this.Prefix));

        public bool? DialogResult
        {
            get => this.dialogResult;
            set
            {
                this.dialogResult = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.DialogResult)));
            }
        }

        public string Prefix
        {
            get => this.prefix;
            set
            {
                this.prefix = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Prefix)));
                // Makes WPF query CanExecute again, so the OK button's enabled state follows each
                // edit of Prefix.
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }
}
