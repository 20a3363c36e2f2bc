/*
 * Runs an EnergyPlus simulation by starting the epl-run.bat script from the given EnergyPlus
 * directory through cmd.exe, with the IDF file's folder as the working directory. The public
 * static Execute checks its inputs, builds the instance and then calls the private Execute, which
 * blocks until the process exits. Standard output and error lines go to the optional progress
 * reporters, and cancelling the token kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Umi.Bia.EnergyPlus;

public class EnergyPlusRun {
    private EnergyPlusRun(string energyPlusDir, string idfPath, string epwPath) {
        EnergyPlusDir = energyPlusDir;
        EpwPath = epwPath;
        IdfPath = idfPath;
    }

    public string EnergyPlusDir { get; }
    public string EpwPath { get; }
    /// <summary>
    /// The IDF path without its extension is passed twice, followed by the fixed arguments the
    /// batch script expects; the paths are quoted, as the script strips its arguments' quotes.
    /// </summary>
    public string CommandLine => $@"""{Path.ChangeExtension(IdfPath, null)}"" ""{Path.ChangeExtension(IdfPath, null)}"" idf ""{EpwPath}"" EP N nolimit N N 0 N";
    public string EplRunPath => Path.Combine(EnergyPlusDir, "epl-run.bat");
    public string IdfPath { get; }
    /// <summary>
    /// Same folder as WorkingDirectory, so the run's results are looked for next to the IDF file.
    /// </summary>
    public string OutputDir => Path.GetDirectoryName(IdfPath);
    public string WorkingDirectory => Path.GetDirectoryName(IdfPath);

    public static EnergyPlusRun Execute(
        string energyPlusDir, string idfPath, string epwPath,
        bool hideWindow,
        IProgress<string> reportOutput, IProgress<string> reportError, CancellationToken ct = default) {

        // These checks throw ArgumentException before any process is started.
        if (!Directory.Exists(energyPlusDir)) throw new ArgumentException($@"EnergyPlus directory '{energyPlusDir}' does not exist");
        if (!File.Exists(idfPath)) throw new ArgumentException($@"IDF file '{idfPath}' does not exist");
        if (!File.Exists(epwPath)) throw new ArgumentException($@"EPW file '{epwPath}' does not exist");

        var run = new EnergyPlusRun(energyPlusDir, idfPath, epwPath);
        // Returns only after the simulation process has exited or been killed.
        run.Execute(hideWindow, reportOutput, reportError, ct);
        return run;
    }

    private void Execute(
        bool hideWindow,
        IProgress<string> reportOutput, IProgress<string> reportError, CancellationToken ct) {

        // A null reporter leaves that stream unredirected, so its text goes to the console window
        // instead.
        bool redirectOutput = reportOutput != null;
        bool redirectError = reportError != null;

        ProcessStartInfo startInfo = new ProcessStartInfo() {
            FileName = "cmd.exe",
            Arguments = "/c " + EplRunPath + " " + CommandLine,
            UseShellExecute = false,
            WorkingDirectory = WorkingDirectory,
            RedirectStandardOutput = redirectOutput,
            RedirectStandardError = redirectError,
            CreateNoWindow = hideWindow
        };

        Process process = new Process {
            StartInfo = startInfo
        };
        if (redirectError) {
            // The Process class raises these events once more with null Data when the stream
            // closes, so reporters can receive a final null.
            process.ErrorDataReceived += (s, e) => reportError.Report(e.Data);
        }
        if (redirectOutput) {
            process.OutputDataReceived += (s, e) => reportOutput.Report(e.Data);
        }
        ct.Register(() => {
            // Kill can throw if the process has already exited or was never started; such errors
            // are ignored here.
            try { process.Kill(); } catch { }
        });
        process.Start();
        // The asynchronous reads must begin after Start, and only on streams that were redirected.
        if (redirectError) process.BeginErrorReadLine();
        if (redirectOutput) process.BeginOutputReadLine();
        process.WaitForExit();
    }
}
