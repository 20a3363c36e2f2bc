using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Rhino;
using Rhino.Geometry;
using UrbanDaylightLib.Extensions;

namespace UrbanDaylightLib
{
    /// <summary>
    /// Runs the daylight simulation of a group of buildings among blockage and ambient geometry,
    /// and writes the results to PROJDIR\PROJNAME\PROJNAME.udx.
    /// </summary>
    public class SolverShared
    {
        const string Material = "GenericFloor_20PercentReflectance";
        readonly List<Building> BLDG;
        readonly List<Brep> BLK, AMB;
        readonly SolverSettings setCon;

        // The progress window of a run started by Start; null when none is open.
        public OutForm OF;

        public SolverShared(List<Building> buildings, List<Brep> blockage, List<Brep> ambient, SolverSettings settings)
        {
            BLDG = buildings;
            BLK = blockage;
            AMB = ambient;
            setCon = settings;
        }

        public int BuildingCount => BLDG.Count;

        /// <summary>Numbers the buildings, names each after its id, and hands them the settings.</summary>
        public void set_THE_ID()
        {
            for (int i = 0; i < BLDG.Count; i++)
            {
                BLDG[i].Index = i;
                BLDG[i].THE_ID = BLDG[i].ID.ToString();
                BLDG[i].solvSet = setCon;
            }
        }

        /// <summary>
        /// Runs the steps the settings select: Files (scene, weather and sensor files), Rtrace
        /// (Daysim) and Impulse (the floors). Returns the path of the .udx file.
        /// </summary>
        public string Run(CancellationToken ct)
        {
            set_THE_ID();
            if (setCon.CB_Files)
            {
                Directory.CreateDirectory(setCon.ProjectPath);
                UD_Color.WriteGradiantImg(setCon.GradientPath, UD_Color.UDBLUE, UD_Color.UDYELLOW, UD_Color.UDRED);
                File.WriteAllText(setCon.SettingsPath, setCon.XMLify());
                using (var scene = new Mesh())
                {
                    foreach (var b in BLDG) scene.Append(b.EnvMeshSimple);
                    foreach (var brep in BLK.Concat(AMB).Where(x => x != null))
                        using (var m = brep.CreateSimpleMesh()) scene.Append(m);
                    RadianceFileProcessing.MeshProc(scene, setCon.ScenePath, Material);
                }
                RadianceFileProcessing.SetWeather(setCon.EPWPATH, setCon.ProjectPath, setCon.DaysimBinDir, true);
            }

            var result = new SimulationResult { SolverSettings = setCon };
            foreach (var b in BLDG)
            {
                ct.ThrowIfCancellationRequested();
                OF?.AddLine("Simulating building " + b.THE_ID);
                b.PrepareDirectory(setCon.ProjectPath);
                b.cullListEnvSensors(BLDG, BLK, ct);
                if (setCon.CB_Files)
                {
                    b.writeEnvPTS(b.WorkDir);
                    File.WriteAllText(b.WorkDir + @"\BldgSet_" + b.THE_ID + ".xml", b.Settings.XMLify());
                    File.Copy(setCon.ScenePath, b.WorkDir + @"\scene.rad", true);
                    File.Copy(setCon.WeaPath, b.WorkDir + @"\" + Path.GetFileName(setCon.WeaPath), true);
                    b.WriteHeaFile(setCon);
                    b.write_vi_pts_for_validation();
                }
                if (setCon.CB_Rtrace)
                    RunDaysim(setCon, b, () => ct.IsCancellationRequested, () => { }, ct, true);
                b.loadEnvILLfromILL(setCon.START, setCon.STOP, true);
                b.CalcAccuEnvRad();
                if (setCon.CB_Impulse)
                {
                    b.LoadFloorIllumDicts(setCon.ImpulseDir);
                    b.setOCCschedule();
                    b.translateEnv2AFRadFaceLookup(setCon.START, setCon.STOP);
                    b.buildVIsensors2(setCon.START, setCon.STOP);
                    b.SolveImpulse(() => ct.IsCancellationRequested, () => { });
                    b.colorAllFlrMeshes();
                }
                result.BuildingResults.Add(new BuildingResults(b));
            }

            string path = setCon.ProjectPath + @"\" + setCon.PROJNAME + ".udx";
            File.WriteAllText(path, result.XMLify());
            return path;
        }

        /// <summary>
        /// Opens the progress window and runs the simulation in the background. The window closes
        /// when the run succeeds; closing it cancels a run and calls onClosing.
        /// </summary>
        public void Start(FormClosingEventHandler onClosing)
        {
            var cts = new CancellationTokenSource();
            var form = OF = new OutForm();
            form.FormClosing += (s, e) => cts.Cancel();
            form.FormClosing += onClosing;
            form.FormClosed += (s, e) => OF = null;
            form.Show();
            Task.Run(() =>
            {
                try
                {
                    form.AddLine("Results written to " + Run(cts.Token));
                    form.BeginInvoke(new Action(form.Close));
                }
                catch (Exception e)
                {
                    form.AddLine("Simulation failed: " + e.Message);
                }
            });
        }

        /// <summary>
        /// Runs the Daysim tools on the building's header file, one after the other. A tool that
        /// fails throws a DaysimException if throwOnError, else is logged; a cancellation stops the
        /// running tool and throws.
        /// </summary>
        public static void RunDaysim(SolverSettings settings, Building building, Func<bool> isCancelled, Action progress, CancellationToken ct, bool throwOnError)
        {
            string hea = "\"" + Path.GetFullPath(building.HeaPath) + "\"";
            foreach (var step in new[]
                     {
                         new Daysim.Component("radfiles2daysim", "-m -g"), new Daysim.Component("gen_dc", "-dif"),
                         new Daysim.Component("gen_dc", "-dir"), new Daysim.Component("gen_dc", "-paste"),
                         new Daysim.Component("ds_illum", "")
                     })
            {
                ct.ThrowIfCancellationRequested();
                var run = Daysim.RunResult.Run(settings.DaysimBinDir, step, hea, isCancelled);
                if (isCancelled()) throw new OperationCanceledException(ct);
                if (run.ExitCode != 0)
                {
                    string message = step.Name + " exited with code " + run.ExitCode + " on building " + building.THE_ID;
                    if (throwOnError) throw new Daysim.DaysimException(message, run);
                    RhinoApp.WriteLine("UD daylight: " + message);
                }
                progress();
            }
        }
    }
}

namespace UrbanDaylightLib.Daysim
{
    /// <summary>A Daysim tool and the options it runs with.</summary>
    public class Component
    {
        public string Name { get; }
        public string Options { get; }

        public Component(string name, string options)
        {
            Name = name;
            Options = options;
        }
    }

    /// <summary>What one run of a Daysim tool gave back.</summary>
    public class RunResult
    {
        public Component Component { get; private set; }
        public int ExitCode { get; private set; }
        public string Stdout { get; private set; }
        public string Stderr { get; private set; }

        /// <summary>
        /// Starts binDir\name.exe with the header file, reads both output streams to the end (so a
        /// talkative tool cannot block on a full pipe) and kills it once isCancelled says so.
        /// </summary>
        internal static RunResult Run(string binDir, Component component, string hea, Func<bool> isCancelled)
        {
            var psi = new ProcessStartInfo(Path.Combine(binDir, component.Name + ".exe"), hea + " " + component.Options)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
            };
            try
            {
                using (var p = Process.Start(psi))
                {
                    var stdout = p.StandardOutput.ReadToEndAsync();
                    var stderr = p.StandardError.ReadToEndAsync();
                    while (!p.WaitForExit(100))
                        if (isCancelled()) { p.Kill(); break; }
                    p.WaitForExit();
                    return new RunResult { Component = component, ExitCode = p.ExitCode, Stdout = stdout.Result, Stderr = stderr.Result };
                }
            }
            catch (Win32Exception e)
            {
                return new RunResult { Component = component, ExitCode = -1, Stdout = "", Stderr = psi.FileName + ": " + e.Message };
            }
        }
    }

    public class DaysimException : Exception
    {
        public RunResult RunResult { get; }

        public DaysimException(string message, RunResult runResult) : base(message)
        {
            RunResult = runResult;
        }
    }
}
