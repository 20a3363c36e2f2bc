/*
 * Runs at most one daylight simulation at a time through a shared singleton, and lets callers
 * cancel it. TryStartNewSimulation claims the isExecuting flag atomically, replaces the
 * cancellation source and the completion source, then starts SimulateAsync. SimulateAsync takes
 * either the streaming simulator path or the solver path, merges the results into the loaded
 * result set and repaints. Listeners get the completion source's task through SimulationStarted
 * and SimulationCancellationRequested, so they can await the end of the run without the Task
 * returned to the starter. The flag is released in SimulateAsync's finally block on every path.
 */
using Umi.RhinoServices.Context;
using UrbanDaylightLib;

namespace Umi.Daylight;

/// <summary>
/// Manages starting and cancelling Daylight simulations.
/// </summary>
public class SimulationRunManager : IDisposable
{
    /// <summary>
    /// Single shared instance; the view model subscribes to this instance's events, so runs started
    /// on another instance would not reach it.
    /// </summary>
    public static SimulationRunManager Instance = new SimulationRunManager();
    
    public event EventHandler<InProgressSimulationEventArgs> SimulationCancellationRequested;
    public event EventHandler<InProgressSimulationEventArgs> SimulationStarted;
    
    /// <summary>
    /// Replaced before each run; its token is passed into SimulateAsync and cancelled by
    /// TryRequestCurrentSimulationCancellation.
    /// </summary>
    private CancellationTokenSource cts;
    /// <summary>
    /// Completion source for the current run. It gets a result on success or cancellation and an
    /// exception on failure, so a listener awaiting its Task throws only for failures.
    /// </summary>
    private TaskCompletionSource<object> tcs;
    /// <summary>
    /// 1 while a run is executing, 0 otherwise; it is an int so Interlocked.Exchange can test and
    /// set it in one step.
    /// </summary>
    private int isExecuting = 0;

    public void Dispose()
    {
        cts?.Dispose();
    }

    public bool TryRequestCurrentSimulationCancellation()
    {
        if (isExecuting == 1)
        {
            // Listeners are told before the token is cancelled, and they get the same tcs.Task
            // that the start listeners got.
            SimulationCancellationRequested?.Invoke(this, new InProgressSimulationEventArgs(tcs.Task));
            cts.Cancel();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts a new simulation if one is not already in progress.
    /// </summary>
    /// <param name="projDir">
    /// Project directory (where .umi is saved) in which to run the simulation.
    /// </param>
    /// <param name="degreeOfParallelism">
    /// Degree of parallelism to use when running the simulation.
    /// </param>
    /// <returns>
    /// Item1 is whether a new simulation was created.
    /// Item2 is the task representing the execution of the newly-created simulation, or null if a new simulation was not created.
    /// </returns>
    public Tuple<bool, Task> TryStartNewSimulation(Rhino.RhinoDoc doc, string projDir, int degreeOfParallelism)
    {
        // Exchange returns the previous value. 0 means this call claimed the flag; 1 means a run
        // is already going, and the flag stays 1.
        if (Interlocked.Exchange(ref isExecuting, 1) == 0)
        {
            // Both sources must be replaced before SimulateAsync is called, because it reads
            // cts.Token as an argument and reads tcs.Task before its first await.
            ResetCts();
            ResetTcs();
            Task t = SimulateAsync(doc, projDir, degreeOfParallelism, cts.Token);
            return Tuple.Create(true, t);
        }
        return Tuple.Create<bool, Task>(false, null);
    }

    private void ResetCts()
    {
        // The previous run's source is disposed here, not when that run ends.
        cts?.Dispose();
        cts = new CancellationTokenSource();
    }

    private void ResetTcs()
    {
        tcs = new TaskCompletionSource<object>();
    }

    /// <summary>
    /// The code before the first await runs on the caller's thread, so the project check and
    /// SimulationStarted both happen inside TryStartNewSimulation.
    /// </summary>
    private async Task SimulateAsync(Rhino.RhinoDoc doc, string projDir, int degreeOfParallelism, CancellationToken ct)
    {
        try
        {
            // does UMI project exist
            if (UmiContext.Current == null)
            {
                Rhino.RhinoApp.WriteLine("UMI daylight: No UMI project is loaded.");
                return;
            }
            
            SimulationStarted?.Invoke(this, new InProgressSimulationEventArgs(tcs.Task));
            if (UmiSetDaylightingStreamingMode.UseStreamingMode)
            {
                // In streaming mode the whole simulation, the merge and the redraw run inside one
                // pool-thread task.
                await Task.Run(() => {
                    SimulationResult results = new StreamingSimulator().SimulateAll(doc,
                    UmiContext.Current,
                    radiusFilter: RadiusFiltering.RadiusFilter.Instance,
                    projectDirectory: projDir,
                    degreeOfParallelism: degreeOfParallelism,
                    ct);

                    // An empty result leaves the loaded results and the view untouched.
                    if (results.BuildingResults.Any())
                    {
                        MergeIntoLoadedResults(
                            results,
                            id => doc.Objects.FindId(id)?.Name);

                        Plugin.Instance.ResultsVisualizationManager.Refalsecolor();
                        Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.Redraw();
                    }
                    else
                    {
                        Rhino.RhinoApp.WriteLine("UMI daylight: No buildings to simulate.");
                    }
                });

            }
            else
            {
                Rhino.RhinoApp.WriteLine("UMI daylight: Preparing simulation inputs...");
                SolverFactory solverFactory = new SolverFactory(RadiusFiltering.RadiusFilter.Instance);
                // Because of ConfigureAwait(false), the code after this await, including the merge
                // and the redraw, need not return to the calling thread.
                SolverShared solver = await Task.Run(() => solverFactory.CreateSolver(doc, UmiContext.Current, projDir, ct)).ConfigureAwait(false);

                if (solver.BuildingCount == 0)
                {
                    Rhino.RhinoApp.WriteLine("UMI daylight: No buildings to simulate.");
                }
                else
                {
                    Rhino.RhinoApp.WriteLine("UMI daylight: Beginning simulation...");
                    // Passing ct to Task.Run makes the await throw OperationCanceledException if
                    // the token is cancelled before the task starts.
                    var results = await Task
                        .Run(() => solver.Run(ct), ct)
                        .ConfigureAwait(false);

                    // solver.Run returns a file path; the file's XML text is parsed into a
                    // SimulationResult.
                    SimulationResult newResults = SimulationResult.FromXml(File.ReadAllText(results));
                    MergeIntoLoadedResults(newResults, id => doc.Objects.FindId(id)?.Name);

                    Plugin.Instance.ResultsVisualizationManager.Refalsecolor();
                    Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.Redraw();
                }
            } // simulator

            Rhino.RhinoApp.WriteLine("UMI daylight: Done.");
            // Reached only when no exception was thrown, including both no-buildings cases.
            tcs.SetResult(new object());
        }
        catch (OperationCanceledException)
        {
            // Cancellation counts as a normal completion for listeners: the task gets a result
            // rather than an exception.
            Rhino.RhinoApp.WriteLine("UMI daylight: Simulation cancelled.");
            tcs.SetResult(new object());
        }
        catch (AggregateException e) when (e.InnerException is OperationCanceledException)
        {
            // Exceptions raised inside parallel queries arrive wrapped in an AggregateException.
            // These filters inspect only InnerException, and any other wrapped exception falls
            // through to the general catch.
            Rhino.RhinoApp.WriteLine("UMI daylight: Simulation cancelled.");
            tcs.SetResult(new object());
        }
        catch (AggregateException e) when (e.InnerException is UrbanDaylightLib.Daysim.DaysimException)
        {
            PrintDaysimException((UrbanDaylightLib.Daysim.DaysimException)e.InnerException);
            tcs.SetException(e.InnerException);
        }
        catch (UrbanDaylightLib.Daysim.DaysimException e)
        {
            PrintDaysimException(e);
            tcs.SetException(e);
        }
        catch (Exception e)
        {
            // Any other failure, including a malformed building ID in the results, is logged by
            // its message and passed to listeners through the task.
            Rhino.RhinoApp.WriteLine("UMI daylight error: " + e.Message);
            tcs.SetException(e);
        }
        finally
        {
            // Cleared in finally so the flag is released on every path, including the early return
            // when no project is loaded.
            Interlocked.Exchange(ref isExecuting, 0);
        }
    }
    
    private void PrintDaysimException(UrbanDaylightLib.Daysim.DaysimException e)
    {
        Rhino.RhinoApp.WriteLine("DAYSIM error in component '" +
                                 e.RunResult.Component.Name + "': " +
                                 e.Message);
    
        // Each stream's text is printed only when it differs from string.Empty; otherwise a short
        // note says it was empty.
        if (e.RunResult.Stdout != string.Empty)
        {
            Rhino.RhinoApp.WriteLine("Here was its output stream:");
            Rhino.RhinoApp.WriteLine(e.RunResult.Stdout);
        }
        else
        {
            Rhino.RhinoApp.WriteLine("Its output stream was empty.");
        }
    
        if (e.RunResult.Stderr != string.Empty)
        {
            Rhino.RhinoApp.WriteLine("Here was its error stream:");
            Rhino.RhinoApp.WriteLine(e.RunResult.Stderr);
        }
        else
        {
            Rhino.RhinoApp.WriteLine("Its error stream was empty.");
        }
    }

    /// <summary>
    /// Updates the current result set, then undeletes every building that has an entry in
    /// newResults. It then stores the whole current set into the UMI context, not only the new
    /// part, passing the name lookup along.
    /// </summary>
    private void MergeIntoLoadedResults(SimulationResult newResults, Func<Guid, string> tryGetBuildingName)
    {
        ResultSet.UpdateCurrentWithLoadedUdx(newResults);

        // Guid.Parse throws FormatException for a malformed ID when this sequence is enumerated.
        IEnumerable<Guid> updatedBuildingIds = newResults.BuildingResults.Select(r => Guid.Parse(r.ID));
        Plugin.Instance.DeletionTracker.Undelete(updatedBuildingIds);
        UmiContext.Current.StoreObjects(ResultSet.Current.ToUmiObjects(tryGetBuildingName));
    }
}
