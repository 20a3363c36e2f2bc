// Stand-in for the outside programs the code starts (cmd.exe, EnergyPlus, Radiance tools): one exe acting as the program it is installed as.
using System.Reflection;

namespace Tools;

static class Program
{
    static int Main(string[] args)
    {
        var name = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location).ToLowerInvariant();
        try
        {
            return name switch
            {
                "cmd" => Cmd.Run(args),
                "energyplus" => EnergyPlus.Run(args),
                "gencumulativesky" => Radiance.GenCumulativeSky(args),
                "oconv" => Radiance.Oconv(args),
                "rtrace" => Radiance.Rtrace(args),
                _ => throw new ArgumentException("no program is called " + name + "; install this file as cmd.exe, energyplus.exe, gencumulativesky.exe, oconv.exe or rtrace.exe")
            };
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(name + ": " + e.Message);
            return 1;
        }
    }
}

/// <summary>
/// Windows paths on Linux: "C:\x\y" may name the file "C:\x\y" or "C:\x/y"..., and Mono drops unquoted backslashes from
/// arguments ("C:xy"). A path is found by matching its full path's names without their separators, case-insensitively,
/// from "/": relative to the working directory and, for "X:..." paths, to the drive root: the first folder above a tool holding "X:..." folders.
/// </summary>
static class WinPath
{
    public static readonly string Root = FindRoot();

    static string FindRoot()
    {
        var dir = Path.GetDirectoryName(Path.GetFullPath(Assembly.GetEntryAssembly().Location));
        for (var d = dir; d != null; d = Path.GetDirectoryName(d))
            if (Directory.EnumerateFileSystemEntries(d).Any(e => IsDrivePath(Path.GetFileName(e)))) return d;
        return dir;
    }

    public static bool IsDrivePath(string p) => p.Length > 1 && p[1] == ':' && char.IsLetter(p[0]);

    /// <summary>The name in each folder of a search list (';' between folders, or ':' between Linux ones).</summary>
    public static IEnumerable<string> OnPath(string list, string name) =>
        (list ?? "").Split(';').SelectMany(d => IsDrivePath(d) ? new[] { d } : d.Split(':')).Where(d => d != "").Select(d => d.TrimEnd('\\', '/') + "\\" + name);

    /// <summary>The existing file or folder the path names, or (create) the file to write; null if none.</summary>
    public static string Find(string path, bool create = false)
    {
        path = path.Trim().Trim('"');
        if (path == "") return null;
        if (File.Exists(path) || Directory.Exists(path)) return Path.GetFullPath(path);
        var full = path.StartsWith("/") ? path : Environment.CurrentDirectory + "/" + path;
        string Matching(bool make) => Match("/", full, make) ?? (IsDrivePath(path) ? Match("/", Root + "/" + path, make) : null);
        // A new file gets the literal name, as the code that reads it back names it, where that name's folder exists.
        return Matching(false) ?? (!create ? null : Directory.Exists(Path.GetDirectoryName(full)) ? full : Matching(true));
    }

    static string Canon(string s) => new string(s.Where(c => c != '/' && c != '\\').Select(char.ToLowerInvariant).ToArray());

    static string Match(string dir, string rest, bool create)
    {
        rest = rest.TrimStart('/', '\\');
        if (rest == "") return dir;
        var key = Canon(rest);
        foreach (var e in Directory.EnumerateFileSystemEntries(dir).OrderByDescending(e => e.Length))
        {
            var cn = Canon(Path.GetFileName(e));
            if (cn == "" || !key.StartsWith(cn, StringComparison.Ordinal)) continue;
            if (cn == key) return e;
            if (!Directory.Exists(e)) continue;
            int i = 0, n = 0;
            for (; n < cn.Length; i++) if (rest[i] != '/' && rest[i] != '\\') n++;
            var found = Match(e, rest.Substring(i), create);
            if (found != null) return found;
        }
        return create && !rest.Contains('/') ? Path.Combine(dir, rest) : null;
    }

    /// <summary>The input file the path names; throws if there is none.</summary>
    public static string In(string path) => Find(path) is string p && File.Exists(p) ? p : throw new FileNotFoundException("cannot find " + path);

    /// <summary>The file to write that the path names; its folder must exist.</summary>
    public static string Out(string path) => Find(path, true) ?? throw new DirectoryNotFoundException("no folder for " + path);
}
