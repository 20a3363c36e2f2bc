using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Rhino;
using Rhino.Commands;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Energy.SimulationControlInterface;
using Umi.RhinoServices.Extensions;
using Umi.RhinoServices.Facades;
using Umi.RhinoServices.Parallelism;
using Umi.RhinoServices.Progress;
using Umi.RhinoServices.UmiEvents;

namespace Umi.RhinoServices.Energy
{
    /// <summary>
    /// Handles the main dispatch of energy simulations.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is not thread safe unless all accesses are made on
    /// the same thread. In particular, <see cref="IsSimulationRunning"/>
    /// should be checked in Rhino's idle event before calling <see cref="Run"/>;
    /// otherwise it's possible the state will change between those calls.
    /// </para>
    /// </remarks>
    internal class EnergySimulationDispatcher : IDisposable, IEnergySimulationDispatcher
    {
        public event EventHandler<bool> CancellationRequestableChanged;

        readonly ICheckpointManager checkpointManager;
        readonly UmiEventSource eventSource;
        readonly Action refalsecolor;
        readonly IRhinoFacade rhino;
        readonly ISimulationPreparer simulationPreparer;

        /// <summary>
        /// Set by the document's ProjectSaved event; a checkpoint save waits on it so a batch only
        /// proceeds once the save has been reported.
        /// </summary>
        private readonly ManualResetEventSlim saveEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Starts as a completed task so callers can await it before any run; it is set to null
        /// again when a run releases execution.
        /// </summary>
        public Task CurrentSimulationTask { get; private set; } = Task.FromResult(0);
        
        CancellationTokenSource? cts;
        int isExecuting;

        public static IEnergySimulationDispatcher Instance { get; set; } // This is hacky, but because this service isn't initialized by DI, it has to do for now.

        /// <summary>
        /// Indicates whether cancellation could be requested via <see cref="RequestCancellation"/>.
        /// </summary>
        /// <remarks>This should only be accessed on the main thread.</remarks>
        public bool IsCancellationRequestable => IsSimulationRunning && !IsCancellationRequested;

        /// <summary>
        /// Indicates whether cancellation has been requested.
        /// </summary>
        /// <remarks>This should only be accessed on the main thread.</remarks>
        public bool IsCancellationRequested => cts?.IsCancellationRequested ?? false;

        /// <summary>
        /// Indicates whether an energy simulation is running concurrently.
        /// </summary>
        /// <remarks>
        /// This property is safe to access from non-main threads to check if
        /// an simulation is running. However, it can change values on any thread.
        /// </remarks>
        public bool IsSimulationRunning => isExecuting == 1;

        public EnergySimulationDispatcher(UmiEventSource eventSource, IRhinoFacade rhino, ISimulationPreparer simulationPreparer, ICheckpointManager checkpointManager, Action refalsecolor)
        {
            this.checkpointManager = checkpointManager;
            this.eventSource = eventSource;
            this.refalsecolor = refalsecolor;
            this.rhino = rhino;
            this.simulationPreparer = simulationPreparer;

            // Any project save sets this, so the checkpoint loop resets it just before requesting
            // its own save.
            eventSource.ProjectSaved += (_, _) => saveEvent.Set();
        }

        public void Dispose()
        {
            saveEvent.Dispose();
        }

        /// <summary>
        /// Requests cancellation of the running energy simulation.
        /// </summary>
        /// <remarks>
        /// If no energy simulation is running, or if cancellation was already
        /// requested for the current running simulation, this is a no-op.
        /// <para>
        /// This method is safe to call from non-main threads. However, <see cref="IsCancellationRequestable"/>
        /// and <see cref="IsCancellationRequested"/> may change values on any thread.
        /// </para>
        /// </remarks>
        public void RequestCancellation()
        {
            // Only the token source is cancelled; the running task observes it and releases
            // execution itself.
            cts?.Cancel();

            CancellationRequestableChanged?.Invoke(this, IsCancellationRequestable);
        }

        /// <summary>
        /// Runs multiple energy simulations using the specified simulator.
        /// </summary>
        /// <param name="doc">The document to simulate in and harvest data from.</param>
        /// <param name="mode">Indicates an interactive vs. scripted use. Always pass <see cref="RunMode.Interactive"/> if the command can be performed in an interactive context.</param>
        /// <returns>The result of the command. <see cref="Result.Success"/> indicates the command completed successfully.</returns>
        public Result Run(RhinoDoc doc, UmiContext context, IReadOnlyCollection<IUmiBuilding> buildings, RunMode mode, bool synchronous)
        {
            // Only a fast early exit; the real guard is the atomic exchange in TryTakeExecution,
            // which also covers a race between this check and the start.
            if (this.IsSimulationRunning)
            {
                if (mode == RunMode.Interactive)
                {
                    MessageBox.Show("Please wait for the current energy simulation to complete before running another one.", "Simulation already in progress", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                RhinoApp.WriteLine("Please wait for the current energy simulation to complete before running another one.");
                return Result.Nothing;
            }

            if (!buildings.Any())
            {
                RhinoApp.WriteLine("UMI energy: Nothing to simulate.");
                return Result.Nothing;
            }

            IProgressReporterCloseable progress;
            if (synchronous)
            {
                progress = new NullProgressReporter();
            }
            else
            {
                progress = new EnergyProgressReporter(SimulationControlWindow.Instance);
            }


            IPauseController pause;
            if (synchronous)
            {
                pause = new NullPauseController();
            }
            else
            {
                pause = SimulationControlWindow.Instance.ViewModel;
            }

            // Checkpointing is only used for asynchronous runs because it depends on the control
            // window's pause controller and UI-thread saves.
            var result = this.Run(buildings,
                doc,
                context,
                mode,
                context.ProjectSettings.IsEnergySimulationBatched && !synchronous,
                progress,
                pause,
                !synchronous);
            
            if (synchronous)
            {
                // Storing operation twice prevents data not being preserved from energy simulation (for some reason). Probably because components depend on the stored simulations that only exist for a non-headless job.
                result.SaveAfterSuccessfulRun(context).Wait();
                // Blocks until the simulation finishes; this is safe only because synchronous runs
                // are not expected to need the UI thread to save.
                return result.SimulationTask.Result.CommandResult;
            }
            else
            {
                // Batched runs have already stored each batch at its checkpoint, so only
                // non-batched asynchronous runs store here, once the task ends.
                if (!context.ProjectSettings.IsEnergySimulationBatched)
                {
                    result.SaveAfterSuccessfulRun(context).Forget();
                }

                // Returns as soon as the simulations start; the final outcome is only in the
                // simulation task.
                return result.PreparationResult;
            }
        }

        /// <summary>
        /// Every path that takes execution must release it: early failures do so here, and a
        /// started run does so in RunAndRelease's finally block.
        /// </summary>
        internal EnergySimulationDispatchResult Run(IReadOnlyCollection<IUmiBuilding> buildings,
            RhinoDoc doc,
            UmiContext context,
            RunMode mode,
            bool useCheckpointing,
            IProgressReporterCloseable progressReporter,
            IPauseController pauseController,
            bool cancellable)
        {
            try
            {
                if (!TryTakeExecution())
                {
                    // Another run holds execution, so this path must not call ReleaseExecution or
                    // it would clear that run's state.
                    return EnergySimulationDispatchResult.DidNotStart(Result.Nothing);
                }

                if (cancellable)
                {
                    // Created after execution is taken so that a concurrent call cannot replace
                    // the running simulation's token source.
                    cts = new CancellationTokenSource();
                }

                var preparationResult = simulationPreparer.PrepareSimulations(buildings, context, doc, mode == RunMode.Interactive);
                if (preparationResult.CommandResult != Result.Success)
                {
                    ReleaseExecution(cancellable);
                    return EnergySimulationDispatchResult.DidNotStart(preparationResult.CommandResult);
                }

                pauseController.SetIsPausable(useCheckpointing);
                if (useCheckpointing)
                {
                    checkpointManager.Connect(pauseController);
                }

                pauseController.SetIsRunning(true);
                // Raised again now that cts exists, because the event raised in TryTakeExecution
                // came before cancellation was possible.
                CancellationRequestableChanged?.Invoke(this, IsCancellationRequestable);
                var simulationTask = Task.Run(() => RunAndRelease(preparationResult.Simulations,
                    context,
                    useCheckpointing,
                    progressReporter,
                    pauseController,
                    cts?.Token ?? CancellationToken.None)); // Prefer to use no CancellationToken instead of empty for non-cancellable simulations

                // Set after Task.Run returns, so a very short run could already have released and
                // nulled this before it is assigned.
                CurrentSimulationTask = simulationTask;
                return EnergySimulationDispatchResult.Started(simulationTask);
            }
            catch (Exception exception)
            {
                rhino.WriteLine("UMI energy error: " + exception.Message);
                ReleaseExecution(cancellable);
                return EnergySimulationDispatchResult.DidNotStart(Result.Failure);
            }
        }

        /// <summary>
        /// Releases the semaphore and resets state.
        /// </summary>
        /// <remarks>
        /// This method should be called under all conditions where <see cref="Run"/>
        /// is used to run an energy simulation.
        /// </remarks>
        private void ReleaseExecution(bool cancellable)
        {
            // Readers of CurrentSimulationTask must handle null after a run ends.
            CurrentSimulationTask = null;
            cts?.Dispose();
            cts = null;
            // Cleared last so a new run cannot take execution while this run's token source is
            // still being disposed.
            Interlocked.Exchange(ref isExecuting, 0);

            if (cancellable)
            {
                CancellationRequestableChanged?.Invoke(this, IsCancellationRequestable);
            }
        }

        /// <summary>
        /// Method that runs the given energy simulation and handles exceptions and setup/cleanup.
        /// This method <b>must</b> be called using <see cref="TryTakeExecution"/> and <see cref="ReleaseExecution"/>.
        /// </summary>
        private EnergySimulationsResult RunAndRelease(
            IEnumerable<EnergySimulation> simulations,
            UmiContext storageContext,
            bool useCheckpointing,
            IProgressReporterCloseable progressReporter,
            IPauseController pauseController,
            CancellationToken ct)
        {
            try
            {
                if (useCheckpointing)
                {
                    checkpointManager.StartSimulation();
                    rhino.WriteLine("Beginning checkpointed energy simulations...");
                    var results = new List<EnergySimulationResults>();
                    foreach (var energySimulation in simulations)
                    {
                        // Counts batches per simulator, so it restarts at zero for each simulator.
                        var completedCheckpointCounter = 0;
                        rhino.WriteLine($"Beginning checkpointed simulations for simulator '{energySimulation.SimulatorName}'");
                        foreach (var partialResults in energySimulation.RunInSubsets(ParallelismSettings.Current,
                            progressReporter,
                            ct))
                        {
                            rhino.WriteLine($"Got {partialResults.Length} result(s) since last checkpoint (# {completedCheckpointCounter}).");

                            // Not persisted to document yet, but force the buildings to be re-added at the end of this block once file is saved.
                            storageContext.StoreObjects(partialResults);
                            // Stored and announced before the save so that the saved file contains
                            // this batch.
                            eventSource.NotifyEnergySimulationsCompleted(storageContext, partialResults);

                            // Rhino Save File
                            using (var resetEvent = new ManualResetEvent(false))
                            {
                                Action saveAction = () =>
                                {
                                    rhino.Save(null, false, true);
                                    resetEvent.Set();
                                };
                                // Reset before requesting the save so a ProjectSaved from an
                                // earlier save cannot release the wait early.
                                saveEvent.Reset();
                                RhinoApp.InvokeOnUiThread(saveAction);

                                // Waits for both the ProjectSaved event and the save action
                                // itself; only the first wait can be cancelled, and the save
                                // action is still awaited so the handle outlives it.
                                try
                                {
                                    saveEvent.Wait(ct);
                                }
                                finally
                                {
                                    resetEvent.WaitOne();
                                }
                            }

                            // Don't store as UmiObject until Wrap occurs - this is our indication that simulation has finished.
                            results.AddRange(partialResults);
                            completedCheckpointCounter++;

                            // Refreshes the model's colouring with each batch's stored results.
                            refalsecolor();

                            // If we have more batches to compute in this simulator, don't signal "pause" state
                            if (energySimulation.IsLastBatchInProgress)
                            {
                                checkpointManager.Unpause();
                            }
                            else
                            {
                                checkpointManager.WaitForUnpause(ct); // Give SimulationControlWindow time to transition buttons
                            }

                            rhino.WriteLine($"Completed {completedCheckpointCounter} checkpoint(s) for simulator '{energySimulation.SimulatorName}'");
                        }
                    }

                    rhino.WriteLine("UMI energy simulation complete.");

                    return EnergySimulationsResult.Success(results);
                }
                else
                {
                    // ToArray forces every simulation to run here, inside the try, so their
                    // exceptions reach the handlers below.
                    var results = simulations
                        .SelectMany(s => s.Run(ParallelismSettings.Current, progressReporter, ct))
                        .ToArray();

                    eventSource.NotifyEnergySimulationsCompleted(storageContext, results);

                    rhino.WriteLine("UMI energy simulation complete.");

                    return EnergySimulationsResult.Success(results);
                }
            }
            catch (OperationCanceledException)
            {
                rhino.WriteLine("UMI energy simulation cancelled.");
                return EnergySimulationsResult.FromCommandResult(Result.Nothing);
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Any(inner => inner is OperationCanceledException))
            {
                // Sometimes the OperationCanceledException is nested in an AggregateException via Task.Run,
                // so we need to check for both to be sure we've seen this case.
                //
                // See https://stackoverflow.com/a/18314261
                rhino.WriteLine("UMI energy simulation cancelled.");
                return EnergySimulationsResult.FromCommandResult(Result.Nothing);
            }
            catch (AggregateException ex) when (ex.InnerExceptions.Count == 1)
            {
                rhino.WriteLine("UMI energy error: " + ex.InnerException!.Message);
                return EnergySimulationsResult.FromCommandResult(Result.Failure);
            }
            catch (Exception ex)
            {
                rhino.WriteLine("UMI energy error: " + ex.Message);
                return EnergySimulationsResult.FromCommandResult(Result.Failure);
            }
            finally
            {
                pauseController.SetIsRunning(false);
                checkpointManager.CompleteSimulation(); // This must occur after pauseController.SetIsRunning(false) to avoid table lookup errors  on some buttons.
                // ct.CanBeCanceled is true exactly when a token source was created, matching the
                // cancellable flag given to Run.
                ReleaseExecution(ct.CanBeCanceled); // Always call this.
            }
        }

        /// <summary>
        /// If no simulation is running, marks one as running.
        /// </summary>
        /// <returns><see langword="false"/> if another simulation was already running, <see langword="true"/> otherwise.</returns>
        private bool TryTakeExecution()
        {
            // Exchange returns the previous value, so only the caller that changes it from 0 to 1
            // wins.
            var taken = Interlocked.Exchange(ref isExecuting, 1) != 1;
            if (taken)
            {
                CancellationRequestableChanged?.Invoke(this, IsCancellationRequestable);
            }

            return taken;
        }
    }
}
