using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using ArchsimLib;
using ArchsimLib.Objects;

using Rhino;
using Rhino.Geometry;

using static ArchsimLib.EsoReader;

namespace ShoeboxerLib
{
    public class SB_SolverShared2
    {
        private readonly IProgress<string> messageReporter;

        public CityModel City;

        /// <summary>
        /// Progress bar form
        /// </summary>
        public OutForm2 OF;

        /// <summary>
        /// Solver constructor. Suppress RadiantHeatKernel prompt. use when server down.
        /// </summary>
        public SB_SolverShared2(CityModel _City, bool suppressServerBusyNotification = true, IProgress<string> messageReporter = null)
        {
            // Progress<T> posts to the synchronization context captured here, so messages from
            // worker threads reach the thread that built the solver.
            this.messageReporter = messageReporter ?? new Progress<string>(message => RhinoApp.WriteLine(message));

            City = _City;



            try
            {
                if (suppressServerBusyNotification)
                    Rhino.Runtime.HostUtils.DisplayOleAlerts(false);// suppress the bugging RadiantHeatKernel prompt");
            }
            catch (Exception ex)
            {
                this.messageReporter.Report("UMI energy error: OLE alert suppression failed (" + ex.Message + ")");
            }

        }


        #region Progress_Bars

        /// <summary>
        /// Report pbar max value.
        /// </summary>
        /// <param name="taskcnt"></param>
        private void pbMax(int taskcnt)
        {
            if (OF != null)
            {
                OF.progressBar1.BeginInvoke(new Action(() => { OF.progressBar1.Maximum = taskcnt; }));
            }
        }


        /// <summary>
        /// Executed to estimate pBar Max value. 
        /// </summary>
        private void estimatepbMax()
        {
            // Two steps per building plus one.
            int maps = City.AllBldgs.Count*2+1;

            int tmodels= City.BuildingGroups.Count;


            int sensors = 0;


            // Only Buildings[0] of each group is counted, and an empty group throws. For example,
            // SamplingRateN 2 with 3 north WWR values adds 6 steps.
            for (int i = 0; i < City.BuildingGroups.Count; i++)
            {


                var bldgToAnalyse = City.BuildingGroups[i].Buildings[0];
                sensors += bldgToAnalyse.Settings.SamplingRateN * bldgToAnalyse.Settings.WWRARR_N.Length;
                sensors += bldgToAnalyse.Settings.SamplingRateE * bldgToAnalyse.Settings.WWRARR_E.Length;
                sensors += bldgToAnalyse.Settings.SamplingRateS * bldgToAnalyse.Settings.WWRARR_S.Length;
                sensors += bldgToAnalyse.Settings.SamplingRateW * bldgToAnalyse.Settings.WWRARR_W.Length;
            }

            messageReporter.Report($"{sensors} sim steps");

            // For example, 10 buildings, 3 groups and 40 sensor steps give 21 + 3 + 40 = 64.
            pbMax(maps + tmodels + sensors);
        }

        /// <summary>
        /// Estimates the simulation steps from the first building of each building group.
        /// </summary>
        /// <param name="city">City model</param>
        /// <returns>Number of steps</returns>
        public static int EstimateSteps(CityModel city)
        {
            // This is the same sensor count as estimatepbMax, without the per-building and
            // per-model steps. First() throws on an empty group.
            return city.BuildingGroups.Select(bg => bg.Buildings.First()).Sum(b =>
                b.Settings.SamplingRateE * b.Settings.WWRARR_E.Length +
                b.Settings.SamplingRateN * b.Settings.WWRARR_N.Length +
                b.Settings.SamplingRateS * b.Settings.WWRARR_S.Length +
                b.Settings.SamplingRateW * b.Settings.WWRARR_W.Length);
        }

        #endregion

        /// <summary>
        /// Execute EnergyPlus.
        /// </summary>
        /// <param name="thermalModels">Thermal model to execute</param>
        /// <param name="energyPlusDirectory">EnergyPlus directory</param>
        /// <param name="weatherFilePath">Weather file path</param>
        /// <param name="degreeOfParallelism">Run simultaneous simulations at a time</param>
        /// <param name="windowBehavior">Hide or show simulation windows</param>
        /// <param name="messageReporter">Receives messages and errors</param>
        /// <param name="onThermalModelComplete">Callback on file complete</param>
        /// <param name="ct">Cancellation token</param>
        private static void RunEnergyPlus(IEnumerable<ThermalModel> thermalModels, string energyPlusDirectory, string weatherFilePath, int degreeOfParallelism, WindowBehaviorEnergyPlus windowBehavior, IProgress<string> messageReporter, Action onThermalModelComplete, CancellationToken ct)
        {
            try
            {
                var stopWatch = Stopwatch.StartNew();

                // Windows are hidden for both Hide and Display. Only Display also forwards
                // EnergyPlus output to messageReporter.
                var hideWindow = windowBehavior != WindowBehaviorEnergyPlus.Show;
                var captureEnergyPlusOutput = windowBehavior == WindowBehaviorEnergyPlus.Display ? messageReporter : null;

                var parallelOptions = new ParallelOptions { CancellationToken = ct, MaxDegreeOfParallelism = degreeOfParallelism };

                Parallel.ForEach(thermalModels, parallelOptions, tm =>
                {
                    Umi.Bia.EnergyPlus.EnergyPlusRun.Execute(energyPlusDirectory, Path.ChangeExtension(Path.Combine(tm.settings.LaunchSettings.WORKDIR, tm.settings.LaunchSettings.PROJNAME), ".idf"), weatherFilePath, hideWindow, captureEnergyPlusOutput, captureEnergyPlusOutput, ct);

                    // Runs on pool threads, up to degreeOfParallelism at once, so the callback
                    // must tolerate concurrent calls.
                    onThermalModelComplete();
                });
            }
#pragma warning disable CAC001 // ConfigureAwaitChecker
            catch (Exception ex) when (ex is not OperationCanceledException)
#pragma warning restore CAC001 // ConfigureAwaitChecker
            {
                messageReporter.Report($"UMI energy: Error running simulations (" + ex.Message + ")");
            }
        }

        /// <summary>
        /// Starts Energy Plus simulation on a background thread. This function suppress the prompt and shows the progress bar modally.
        /// </summary>
        /// <param name="simComplete">Callback in the UI thread that is executed when the EnergyPlus simulation is complete</param>
        public void RunOnBackgroundThreadWithProgressBarModal(FormClosingEventHandler simComplete)
        {
            // OF is never reset, so this runs at most once per solver instance.
            if (OF == null)
            {
                // The source is disposed when this method returns, which happens only after
                // ShowDialog ends.
                using var cts = new CancellationTokenSource();

                OF = new OutForm2();
                // Closing the dialog by any path, including TryClose from Run, requests
                // cancellation of the running simulations.
                OF.FormClosing += (s, e) => { cts.Cancel(); };
                OF.FormClosing += simComplete;

                Rhino.Runtime.HostUtils.DisplayOleAlerts(false);// suppress the bugging RadiantHeatKernel prompt");

                // A run cancelled by closing the form ends here: nothing else catches on this thread.
                var backgroundThead = new Thread(() =>
                {
                    try { Run(WindowBehaviorEnergyPlus.Show, cts.Token); }
                    catch (OperationCanceledException) { }
                });
                // Started once the form is shown: Run reports to its progress bar, which needs the window.
                OF.Shown += (s, e) => backgroundThead.Start();

                // Blocks the calling UI thread until the form closes. The background thread runs
                // Run meanwhile.
                OF.ShowDialog();
            }
        }


        /// <summary>
        /// Execute EnergyPlus.
        /// </summary>
        /// <param name="windowBehavior">Hide or show simulation window</param>
        /// <param name="ct">Cancellation token</param>
        public void Run(WindowBehaviorEnergyPlus windowBehavior, CancellationToken ct)
        {
            // Runs every thermal model of every group, with no per-model callback.
            Run(City.BuildingGroups.SelectMany(bg => bg.ThermalModels), windowBehavior, () => { }, ct);
        }

        /// <summary>
        /// Execute EnergyPlus
        /// </summary>
        /// <param name="thermalModels">Thermal models</param>
        /// <param name="windowBehavior">Hide or show simulation window</param>
        /// <param name="onThermalModelComplete">Callback on file complete</param>
        /// <param name="ct">Cancellation token</param>
        public void Run(IEnumerable<ThermalModel> thermalModels, WindowBehaviorEnergyPlus windowBehavior, System.Action onThermalModelComplete, CancellationToken ct)

        {
            estimatepbMax();

            if (!ct.IsCancellationRequested && City.setCont.CBEPLUS)//EnergyPlus
            {
                RunEnergyPlus(thermalModels, City.setCont.tmSettings.LaunchSettings.EPDIR, City.setCont.WeatherFilePath, City.setCont.DegreeOfParallelism, windowBehavior, messageReporter, onThermalModelComplete, ct);
            }
            // The form is closed even when EnergyPlus is disabled or the run was cancelled, so
            // simComplete always fires on normal return.
            if (OF != null)
            {
                OF.BeginInvoke(new Action(() => { OF.TryClose(); }));
            }
        }

        /// <summary>
        /// Builds the Shoeboxes
        /// </summary>
        public void buildTModelsAndShoeboxesForOutput(bool throwOnException = false)
        {
            try
            {
                try
                {
                    // With throwOnException false, the first failing group stops the loop and
                    // later groups are left unbuilt.
                    for (int i = 0; i < City.BuildingGroups.Count; i++)
                    {
                        City.BuildingGroups[i].BuildThermalModel_PerOrientation_AVERAGED_GEOPROP(City.setCont, City.sceneMesh, City.projectLibrary, throwOnException); //Scene Mesh here is actually used for the intersect Shoeboxes function calc
                    }

                }
#pragma warning disable CAC001 // ConfigureAwaitChecker
                catch (Exception ex) when (!throwOnException)
#pragma warning restore CAC001 // ConfigureAwaitChecker
                {
                    messageReporter.Report("UMI energy error: Could not build thermal models (" + ex.Message + ")");
                }
            }
#pragma warning disable CAC001 // ConfigureAwaitChecker
            catch (Exception ex2) when (!throwOnException)
#pragma warning restore CAC001 // ConfigureAwaitChecker
            {
                messageReporter.Report("UMI energy error: Could not build thermal models or shoeboxes (" + ex2.Message + ")");
            }
        }

    }
}
