/*
 * A bindable model for a progress window that holds step counts, a task description, pause and run
 * flags and the taskbar progress state, and raises PropertyChanged so bound views refresh.
 * CurrentValue is computed from CurrentSteps and MaxSteps, and PauseButtonMessage from IsPaused
 * and IsRunningRequested, so the setters of those inputs also announce the computed names. Most
 * setters notify only on a real change, but CurrentState, CurrentSteps and MaxSteps notify on
 * every assignment.
 */
using System;
using System.ComponentModel;
using System.Windows.Shell;

namespace Umi.RhinoServices.Progress
{
    public class ProgressWindowViewModel : INotifyPropertyChanged
    {

        private bool areStepsIndeterminate;
        private int curr;
        private string currentTaskDescription;
        private bool isPausable;
        private bool isPaused;
        /// <summary>
        /// Starts true, so before any pause request the button reads as running.
        /// </summary>
        private bool isRunningRequested = true;
        /// <summary>
        /// Defaults to 100 so CurrentValue has a non-zero divisor before MaxSteps is set; with curr
        /// at 25 it yields 0.25.
        /// </summary>
        private int max = 100;
        private TaskbarItemProgressState state;

        public event PropertyChangedEventHandler PropertyChanged;
        public ProgressWindowViewModel()
        {
            PropertyChanged += (s, e) =>
            {

            };

            // None means the taskbar shows no progress until a caller assigns another state.
            this.state = TaskbarItemProgressState.None;
        }

        public bool AreStepsIndeterminate
        {
            get
            {
                return this.areStepsIndeterminate;
            }
            set
            {
                if (this.areStepsIndeterminate != value)
                {
                    this.areStepsIndeterminate = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.AreStepsIndeterminate)));
                }
            }
        }
        public System.Windows.Shell.TaskbarItemProgressState CurrentState
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.CurrentState)));
            }
        }
        public int CurrentSteps
        {
            get
            {
                return this.curr;
            }
            set
            {
                // Assigns without an equality check, so repeating the same step still notifies
                // listeners.
                this.curr = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.CurrentSteps)));
                // CurrentValue is computed from this field, so bindings to it must be told to
                // re-read.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.CurrentValue)));
            }
        }
        /// <summary>
        /// Both casts force floating-point division: curr 1 and max 3 gives about 0.333 instead of
        /// the integer result 0. MaxSteps of 0 yields infinity or NaN rather than an exception.
        /// </summary>
        public double CurrentValue => (double)this.curr / (double)this.max;
        public string CurrentTaskDescription
        {
            get
            {
                return this.currentTaskDescription;
            }
            set
            {
                if (this.currentTaskDescription != value)
                {
                    this.currentTaskDescription = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.CurrentTaskDescription)));
                }
            }
        }
        public bool IsPausable
        {
            get
            {
                return this.isPausable;
            }
            set
            {
                if (this.isPausable != value)
                {
                    this.isPausable = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPausable)));
                }
            }
        }
        public bool IsPaused
        {
            get
            {
                return this.isPaused;
            }
            set
            {
                if (this.isPaused != value)
                {
                    this.isPaused = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsPaused)));
                    // The button text depends on this flag, so its binding is refreshed as well.
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.PauseButtonMessage)));
                }
            }
        }
        public bool IsRunningRequested
        {
            get
            {
                return this.isRunningRequested;
            }
            set
            {
                if (this.isRunningRequested != value)
                {
                    this.isRunningRequested = value;
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunningRequested)));
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.PauseButtonMessage)));
                }
            }
        }
        public int MaxSteps
        {
            get
            {
                return this.max;
            }
            set
            {
                this.max = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.MaxSteps)));
                // Changing the divisor changes the ratio, so CurrentValue is announced along with
                // MaxSteps.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.CurrentValue)));
            }
        }
        /// <summary>
        /// The empty default lets callers invoke this without a null check when no cancellation has
        /// been supplied.
        /// </summary>
        internal Action CancellationAction { get; set; } = () => { };

        public string PauseButtonMessage
        {
            get
            {
                // Paused is checked first, so it wins even when a run is still requested; with
                // both flags false the text falls through to the final message.
                if (this.IsPaused)
                {
                    return "Resume";
                }

                if (this.IsRunningRequested)
                {
                    return "Running, click to pause after current group";
                }

                return "Will pause after current group";
            }
        }
    }
}
