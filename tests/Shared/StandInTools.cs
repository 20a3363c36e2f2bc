using System.Diagnostics;

// Test set-up shared by the test projects whose jobs start outside programs.
static class StandInTools
{
    /// <summary>The stand-in programs laid out in the folder by stubs/install-tools; the folder made the working directory and its bin first on PATH.</summary>
    public static void Install(string dir)
    {
        var repo = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "stubs", "install-tools"))) repo = Path.GetDirectoryName(repo.TrimEnd('/'));
        using (var p = Process.Start(new ProcessStartInfo("bash", $"\"{repo}/stubs/install-tools\" \"{dir}\"") { UseShellExecute = false })) p.WaitForExit();
        Environment.CurrentDirectory = dir;
        Environment.SetEnvironmentVariable("PATH", Path.Combine(dir, "bin") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
    }
}
