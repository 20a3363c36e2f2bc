/*
 * Runs a Radiance cumulative-sky simulation for a city model. Run clears the project folder,
 * writes the scene, weather and sensor point files, runs the GenCumSky batch, then runs rtrace
 * (trying an Accelerad copy of the batch first and falling back to the plain one), and finally
 * reads the .dat values back onto each building's envelope sensors in the order the points were
 * written. Progress is counted in ticks reported through IProgress and drawn on an optional
 * OutForm2 bar. The modal entry point shows that form and runs Run on a worker task, and closing
 * the form cancels the shared token source.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ArchsimLib;
using Rhino;
using Rhino.Geometry;
using Rhino.Runtime;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

namespace ShoeboxerLib;

public class SB_RadCluster
{
    /// <summary>
    /// A new source is made for each modal run. It is cancelled by the form closing and by a
    /// clustering failure.
    /// </summary>
    private CancellationTokenSource cts;

    public CityModel City;
    public OutForm2 OF = null;

    /// <summary>
    /// Invoke is synchronous, so the calling thread waits until the UI thread has advanced the bar
    /// by the given number of ticks. With no form open, ticks are dropped.
    /// </summary>
    public void TickProgressBar(int ticks = 1)
    {
        if (OF != null)
            OF.progressBar1.Invoke(new Action(() =>
            {
                for(var i = 0; i < ticks; i++)
                {
                    OF.UpdateBar();
                }
            }));
    }

    /// <summary>
    /// BeginInvoke queues the change without waiting for the UI thread.
    /// </summary>
    private void pbMax(int taskcnt)
    {
        if (OF != null)
            OF.progressBar1.BeginInvoke(new Action(() =>
            {
                OF.progressBar1.Maximum = taskcnt;
            }));
    }

    /// <summary>
    /// Only the first building of each group supplies settings, so an empty group's Buildings[0]
    /// throws. For example, sampling rate 2 with three WWR values on each of four orientations adds
    /// 24 steps for that group.
    /// </summary>
    private void estimatepbMax()
    {
        var BldgCount = City.AllBldgs.Count;
        var GrpCount = City.BuildingGroups.Count;

        var SimSteps = 0;
        for (var i = 0; i < City.BuildingGroups.Count; i++)
        {
            var x = City.BuildingGroups[i].Buildings[0];
            SimSteps += x.Settings.SamplingRateN * x.Settings.WWRARR_N.Length;
            SimSteps += x.Settings.SamplingRateE * x.Settings.WWRARR_E.Length;
            SimSteps += x.Settings.SamplingRateS * x.Settings.WWRARR_S.Length;
            SimSteps += x.Settings.SamplingRateW * x.Settings.WWRARR_W.Length;
        }

        RhinoApp.WriteLine(SimSteps + " sim steps");

        // progress bar ticks: 2 per building + 1 per simulation step
        
        pbMax(BldgCount * 2 + 1 + GrpCount + SimSteps);
    }

    /// <summary>
    /// Estimate the number of ticks on the progress bar
    /// </summary>
    /// <returns></returns>
    public static int EstimateSteps(CityModel city)
    {
        // Uses the same count as the bar maximum minus the simulation steps: 10 buildings in 2
        // groups give 23.
        var BldgCount = city.AllBldgs.Count;
        var GrpCount = city.BuildingGroups.Count;
        return BldgCount*2 + 1 + GrpCount;
    }

    public SB_RadCluster(CityModel _City, bool suppressServerBusyNotification = true)
    {
        City = _City;

        try
        {
            // Turns off Rhino's OLE "server busy" alerts. A failure here is only logged.
            if (suppressServerBusyNotification)
                HostUtils.DisplayOleAlerts(false);
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("SB_SolverShared" + e.Message);
        }
    }

    /// <summary>
    /// Reports 1 tick after GenCumSky, bldCount ticks after rtrace whether or not Accelerad
    /// succeeded, and 1 tick at the end: bldCount + 2 in all.
    /// </summary>
    private void GenCumSkySimAllInOne(IProgress<int> report)
    {
        var bldCount = City.AllBldgs.Count;
        RhinoApp.WriteLine("creating sky");
        GenCumSky.writeGenCumSkySceneBat(
            City.setCont.ProjectDirectory + "\\" + City.setCont.ProjectName, City.setCont.ProjectName,
            "\"" + City.setCont.WeatherFilePath + "\"",
            City.setCont.RadiancePath, City.setCont.DaysimPath, "\"" + City.setCont.RadianceMaterialLib + "\"");

        var bat = City.setCont.ProjectDirectory + "\\" + City.setCont.ProjectName + "\\GenCumSky.bat";


        // generate sky dat file.
        GenCumSky.RunBat(bat);
        
        report.Report(1); // gencumsky

        try
        {
            // DaysimPath points at the bin_windows subfolder only for writeAllBat. The finally
            // block restores the parent, so repeated runs do not append the subfolder twice.
            City.setCont.DaysimPath = Path.Combine(City.setCont.DaysimPath, "bin_windows");
            GenCumSky.writeAllBat(City.setCont.ProjectDirectory, City.setCont.ProjectName,
                City.setCont.RADPARAM, City.setCont.RadiancePath, City.setCont.DaysimPath);

            const string ext = ".bat";

            #region accelerad

            // For accelerad
            var acceleradbat = Path.Combine(
                City.setCont.ProjectDirectory,
                City.setCont.ProjectName,
                City.setCont.ProjectName + ext);

            // The Accelerad copy drops the SET RAYPATH and SET PATH lines and swaps rtrace for
            // accelerad_rtrace. It is written to a separate file, so the lazy read of the original
            // is unaffected.
            var lines = File.ReadLines(acceleradbat)
                .Where(line =>
                    !line.Contains(@"SET RAYPATH"))
                .Where(line =>
                    !line.Contains(@"SET PATH"))
                .Select(line =>
                    line.Replace("rtrace", "accelerad_rtrace"));

            File.WriteAllLines(Path.Combine(
                Path.GetDirectoryName(acceleradbat) ?? throw new InvalidOperationException(),
                City.setCont.ProjectName + "_accelerad.bat"), lines);
            // For accelerad
            var path = City.setCont.ProjectDirectory + "\\" + City.setCont.ProjectName;
            var name = City.setCont.ProjectName;

            #endregion

            try
            {
                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = "cmd.exe";
                    proc.StartInfo.WorkingDirectory = path;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.Arguments = @"/c """ + name + "_accelerad.bat\"";
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.Start();
                    // Both streams are read to the end before waiting, so the child cannot stall
                    // on a full pipe; stderr is read in the background while stdout is read here.
                    var errTask = proc.StandardError.ReadToEndAsync();
                    // Reading stdout here while stderr is read by the task lets both pipes drain
                    // before WaitForExit.
                    var output = proc.StandardOutput.ReadToEnd();
                    var err = errTask.Result;
                    proc.WaitForExit();

                    RhinoApp.WriteLine(output);

                    // An exit code above zero is raised and caught below, which triggers the plain
                    // batch.
                    if (proc.ExitCode > 0) throw new AcceleradInvocationException(proc.ExitCode, err);
                }
            }
            catch (Exception e)
            {
                // Any Accelerad failure, including a failure to start cmd, falls back to running
                // the plain rtrace batch.
                RhinoApp.WriteLine("UMI energy: " + e.Message);
                GenCumSky.RunBat(City.setCont.ProjectDirectory + "\\" +
                                 City.setCont.ProjectName + "\\" +
                                 City.setCont.ProjectName + ext);
            }
            finally
            {
                RhinoApp.WriteLine("rtrace completed");
                report.Report(bldCount);
            }
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("UMI energy: rtrace failed (" + e.Message + ")");
        }
        finally
        {
            City.setCont.DaysimPath = Directory.GetParent(City.setCont.DaysimPath)?.FullName ?? "<daysim dir not found>";
        }

        report.Report(1);
    }

    /// <summary>
    /// Array.Copy throws if index + length passes the end of data.
    /// </summary>
    public double[] SubArray(double[] data, int index, int length)
    {
        var result = new double[length];
        Array.Copy(data, index, result, 0, length);
        return result;
    }

    /// <summary>
    /// The .dat file is one flat array. Each building takes the next EnvelopeFaceSensors.Count
    /// values, matching the order RadiancePrepAllInOne wrote points, so building order and sensor
    /// counts must not change in between. Sizes 4 and 6 take values 0–3 and 4–9.
    /// </summary>
    public void GenCumSkyLoadAllInOne(IProgress<int> report, bool throwOnError = false)
    {
        var bldCount = City.AllBldgs.Count;

        double[] preRadArrPreZip = null;

        preRadArrPreZip = RadianceFileProcessing
            .readDatFileR(City.setCont.ProjectDirectory + "\\" + City.setCont.ProjectName + "\\" +
                          City.setCont.ProjectName + ".dat");
        if (preRadArrPreZip == null)
        {
            const string msg = "The Radiance results file was empty.";
            
            if (throwOnError) throw new Exception(msg);

            RhinoApp.WriteLine("UMI energy error: " + msg);
            // Reports every building's tick so the bar still reaches its end when there are no
            // results.
            report.Report(City.AllBldgs.Count);
            return;
        }
        
        try
        {
            var p = 0;

            foreach (var bld in City.AllBldgs)
            {
                // used for solar access

                if (bld.EnvelopeFaceSensors == null)
                    throw new Exception("Radiance results could not be loaded for " + bld.Name +
                                        " because it has no envelope sensors");

                // used for windows


                var preRadArr = SubArray(preRadArrPreZip, p, bld.EnvelopeFaceSensors.Count);
                p += bld.EnvelopeFaceSensors.Count;

                bld.loadGenCumSkyRes2Mesh(preRadArr);

                bld.translateEnv2AFRad();
                report.Report(1);
            }
        }
        catch
        {
            // Buildings loaded before the failure keep their values. The error rethrows only when
            // throwOnError is set.
            RhinoApp.WriteLine("load results failed");
            if (throwOnError) throw;
        }
    }

    /// <summary>
    /// Loads precomputed sensor meshes keyed by RhinoDocID instead of running Radiance. Values are
    /// translated without normalizing, and each building ticks once whether it is found or not.
    /// </summary>
    public void GenCumSkyLoad(Dictionary<string, MeshSerializable> dict, IProgress<int> report)
    {
        var bldCount = City.AllBldgs.Count;

        try
        {
            foreach (var bld in City.AllBldgs)
            {
                if (dict.ContainsKey(bld.RhinoDocID))
                {
                    bld.EnvelopeFaceSensors = dict[bld.RhinoDocID].Vertices;
                    bld.EnvMeshFaces = dict[bld.RhinoDocID].toMesh();
                    bld.translateEnv2AFRad(normalize:false);
                }
                else
                {
                    RhinoApp.WriteLine("results file empty");
                }

                report.Report(1);
            }
        }
        catch
        {
            RhinoApp.WriteLine("load results failed");
        }
    }

    public void RunOnBackgroundThreadWithProgressBarModal(FormClosingEventHandler simComplete)
    {
        // While a form is already open, another call does nothing.
        if (OF == null)
        {
            cts?.Dispose();
            cts = new CancellationTokenSource();


            OF = new OutForm2();
            OF.FormClosing += OnFormClosing;
            OF.FormClosing += simComplete;

            HostUtils.DisplayOleAlerts(false);

            var report = new Progress<int>(TickProgressBar);

            // ShowDialog blocks this thread while the work runs; closing the form cancels the
            // token.
            // Started once the form is shown: Run reports to its progress bar, which needs the window.
            Task task = null;
            // The work starts in the Shown handler, so it begins only once the window exists.
            // ShowDialog returns when the form closes, and only then is the task awaited.
            OF.Shown += (s, e) => task = Task.Run(() => { Run(report, cts.Token); }, cts.Token);
            OF.ShowDialog();
            try
            {
                task.Wait();
            }
            catch (AggregateException ae)
            {
                // Cancellation and other task failures arrive wrapped in an AggregateException and
                // are only logged.
                RhinoApp.WriteLine("UMI energy: run ended (" + ae.InnerException?.Message + ")");
            }
        }
    }

    private void OnFormClosing(object sender, FormClosingEventArgs e)
    {
        // Clearing OF makes later progress ticks no-ops, and the later close in Run is skipped.
        cts?.Cancel();

        OF = null;
    }

    /// <summary>
    /// Cancellation is checked between the prep, rtrace and load stages. The finally block closes
    /// the form on the UI thread, copying OF first because OnFormClosing can null it.
    /// </summary>
    public void Run(IProgress<int> report, CancellationToken ct, bool fullPostprocess = false)
    {
        try
        {
            CreateCleanWorkingDir();
            RadiancePrepAllInOne(ct);

            estimatepbMax();

            ct.ThrowIfCancellationRequested();

            GenCumSkySimAllInOne(report);

            ct.ThrowIfCancellationRequested();

            GenCumSkyLoadAllInOne(report, fullPostprocess);
        }
        finally
        {
            var form = OF;
            if (form != null) form.BeginInvoke(new Action(() =>form.TryClose()));
        }
    }

    public void shoeboxWeights()
    {
        try
        {
            for (var i = 0; i < City.BuildingGroups.Count; i++)
            foreach (var bld in City.BuildingGroups[i].Buildings)
            {
                // Any exception stops weighting for the remaining buildings and is only logged.
                bld.calcShoeboxAreaWeights();
            }
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("shoeboxWeights " + e.Message);
        }
    }

    public void Cluster(Action<int> reportCompletedSteps, CancellationToken ct = default, bool fullPostprocess = false)
    {
        try
        {
            var d = City.setCont.DegreeOfParallelism;

            for (var i = 0; i < City.BuildingGroups.Count; i++)
            {
                // Clusters each group's buildings per orientation using the configured degree of
                // parallelism, and stores the reference sensors on the group.
                var x = ClusteringKmeans.PerOrientationClusterBuildings(City.BuildingGroups[i].Buildings, d,
                    reportCompletedSteps, ct).ToArray();

                City.BuildingGroups[i].refSensors = x;
            }
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            // Cancelling here also stops a modal run in progress. The error is rethrown only under
            // fullPostprocess.
            cts?.Cancel();
            if (fullPostprocess) throw;
            RhinoApp.WriteLine("clustering failed " + e.Message);
        }
    }

    public void RadiancePrepAllInOne(CancellationToken ct = default)
    {
        var genCumSky = "GenCumSkyScene.rad";

        const string material = "GenericFloor_20PercentReflectance";
        // make Generic Floor file with 20% reflectance

        RadianceFileProcessing.MeshProc(
            City.sceneMesh,
            City.setCont.ProjectDirectory + "/" + City.setCont.ProjectName + "\\" + genCumSky,
            material,
            ct);

        RadianceFileProcessing.SetWeather(City.setCont.WeatherFilePath,
            City.setCont.ProjectDirectory + "/" + City.setCont.ProjectName, City.setCont.DaysimPath);

        var ptsRes = new StringBuilder();

        // Points are appended building by building in AllBldgs order, which the loader depends on.
        foreach (var bld in City.AllBldgs)
        {
            ct.ThrowIfCancellationRequested();

            if (bld.EnvelopeFaceSensors == null)
                throw new Exception("Radiance points could not be generated for " + bld.Name +
                                    " because it has no envelope sensors");

            ptsRes = RadianceFileProcessing.genPTS(ptsRes, bld.EnvelopeFaceSensors);
        }

        File.WriteAllText(
            City.setCont.ProjectDirectory + "/" + City.setCont.ProjectName + "/" + City.setCont.ProjectName + ".pts",
            ptsRes.ToString());
    }

    private void CreateCleanWorkingDir()
    {
        // shoebox dir
        try
        {
            var libPath = City.setCont.ProjectDirectory + "/" + City.setCont.ProjectName;

            if (!Directory.Exists(libPath)) Directory.CreateDirectory(libPath);

            // Deletes only files, not subfolders, so each run starts without stale results. Errors
            // are only logged.
            Array.ForEach(Directory.GetFiles(libPath), File.Delete);
        }
        catch (Exception e)
        {
            RhinoApp.WriteLine("DirLibPrep " + e.Message);
        }
    }
}
