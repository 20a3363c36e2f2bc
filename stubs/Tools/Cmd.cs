// Stand-in for cmd.exe: "cmd /c <command line>" runs the line and the .bat files it names, line by line (rem, echo off, set, %variables%, programs with < and >).
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

namespace Tools;

static class Cmd
{
    static int errorLevel;
    static string winDir;

    public static int Run(string[] args)
    {
        var c = Array.FindIndex(args, a => a.Equals("/c", StringComparison.OrdinalIgnoreCase));
        if (c < 0) throw new ArgumentException("only 'cmd /c <command>' is supported");
        var words = args.Skip(c + 1).ToList();
        // A batch file named by a Windows path starts in its Windows folder (the working directory its callers give it on
        // Windows), and the files its lines write by a relative name get the name its callers read them by: folder '\' name.
        var sep = words.Count > 0 ? words[0].LastIndexOfAny(new[] { '/', '\\' }) : -1;
        if (sep > 0 && words[0][sep] == '\\' && FindProgram(words[0]) is string bat && WinPath.Find(words[0].Substring(0, sep)) is string dir && Directory.Exists(dir))
        {
            winDir = Path.GetFullPath((WinPath.IsDrivePath(words[0]) ? WinPath.Root + "/" : "") + words[0].Substring(0, sep));
            words[0] = bat;
            Environment.CurrentDirectory = dir;
        }
        Execute(string.Join(" ", words.Select(a => a.Any(char.IsWhiteSpace) ? "\"" + a + "\"" : a)));
        return errorLevel;
    }

    /// <summary>Runs a batch file's lines, %0-%9 and %~dp0 standing for its path, its arguments and its folder; %~0-%~9 for the arguments without their quotes.</summary>
    static void RunBatch(string path, List<string> args)
    {
        args.Insert(0, path);
        foreach (var line in File.ReadAllLines(path))
            Execute(Regex.Replace(line, @"%(~dp0|~?\d)", m => m.Value == "%~dp0" ? Path.GetDirectoryName(path) + "/"
                : m.Value[m.Length - 1] - '0' is var i && i < args.Count ? (m.Length == 3 ? args[i].Trim('"') : args[i]) : ""));
    }

    static void Execute(string line)
    {
        line = Regex.Replace(line, @"%([^%\s]+)%", m => Env(m.Groups[1].Value) ?? "").Trim().TrimStart('@');
        var words = Words(line);
        if (words.Count == 0 || words[0].Equals("rem", StringComparison.OrdinalIgnoreCase)) return;
        if (words[0].Equals("echo", StringComparison.OrdinalIgnoreCase) && words.Count == 2 && words[1].ToLowerInvariant() is "off" or "on") return;
        if (words[0].Equals("set", StringComparison.OrdinalIgnoreCase))
        {
            var eq = line.Substring(3).Trim().Trim('"');
            var at = eq.IndexOf('=');
            if (at > 0) Environment.SetEnvironmentVariable(eq.Substring(0, at), eq.Substring(at + 1) == "" ? null : eq.Substring(at + 1));
            return;
        }
        string input = null, output = null;
        var argv = new List<string>();
        for (var i = 0; i < words.Count; i++)
        {
            if (words[i] == "<") input = Unquote(words[++i]);
            else if (words[i] == ">") output = Target(Unquote(words[++i]));
            else argv.Add(words[i]);
        }
        var exe = FindProgram(Unquote(argv[0]));
        if (exe == null)
        {
            Console.Error.WriteLine($"'{Unquote(argv[0])}' is not recognized as an internal or external command,\noperable program or batch file.");
            errorLevel = 9009;
            return;
        }
        if (exe.EndsWith(".bat", StringComparison.OrdinalIgnoreCase) || exe.EndsWith(".cmd", StringComparison.OrdinalIgnoreCase))
        {
            RunBatch(exe, argv.Skip(1).ToList());
            return;
        }
        // Mono's process start reads '\' in a program's path as '/': a managed program starts through the runtime, which does not.
        var managed = File.ReadAllBytes(exe).Take(2).SequenceEqual(new[] { (byte)'M', (byte)'Z' });
        var args = (managed ? new[] { exe } : new string[0]).Concat(argv.Skip(1).Select(Unquote));
        using var p = Process.Start(new ProcessStartInfo(managed ? Process.GetCurrentProcess().MainModule.FileName : exe, string.Join(" ", args.Select(MonoQuote)))
        {
            UseShellExecute = false,
            WorkingDirectory = Environment.CurrentDirectory,
            RedirectStandardInput = input != null,
            RedirectStandardOutput = output != null
        });
        var pumps = new List<Task>();
        if (input != null) pumps.Add(Pump(File.OpenRead(WinPath.In(input)), p.StandardInput.BaseStream));
        if (output != null) pumps.Add(Pump(p.StandardOutput.BaseStream, File.Create(WinPath.Out(output))));
        p.WaitForExit();
        Task.WaitAll(pumps.ToArray());
        errorLevel = p.ExitCode;
    }

    static Task Pump(Stream from, Stream to) => Task.Run(() =>
    {
        using (from)
        using (to)
            try { from.CopyTo(to); }
            catch (IOException) { }
    });

    /// <summary>A command as Windows finds it: a path, or a name in the working folder or on PATH, with .com, .exe, .bat or .cmd added when it has no extension.</summary>
    static string FindProgram(string name)
    {
        var exts = Path.HasExtension(name) ? new[] { "" } : new[] { ".com", ".exe", ".bat", ".cmd" };
        var paths = name.IndexOfAny(new[] { '/', '\\', ':' }) >= 0 ? new[] { name } : new[] { name }.Concat(WinPath.OnPath(Env("PATH"), name));
        foreach (var p in paths)
            foreach (var e in exts)
                if (WinPath.Find(p + e) is string f && File.Exists(f)) return f;
        return null;
    }

    static string Env(string name) => Environment.GetEnvironmentVariables().Keys.Cast<string>()
        .Where(k => k.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(Environment.GetEnvironmentVariable).FirstOrDefault();

    /// <summary>Words split at blanks outside quotes (quotes kept), '&lt;' and '&gt;' words of their own.</summary>
    static List<string> Words(string line)
    {
        var words = new List<string>();
        var sb = new StringBuilder();
        var quoted = false;
        void Flush()
        {
            if (sb.Length > 0) words.Add(sb.ToString());
            sb.Clear();
        }
        foreach (var c in line)
        {
            if (c == '"') quoted = !quoted;
            if (!quoted && (char.IsWhiteSpace(c) || c == '<' || c == '>'))
            {
                Flush();
                if (!char.IsWhiteSpace(c)) words.Add(c.ToString());
            }
            else sb.Append(c);
        }
        Flush();
        return words;
    }

    static string Unquote(string s) => s.Replace("\"", "");

    static string Target(string name) => winDir == null || name.StartsWith("/") || WinPath.IsDrivePath(name) ? name : winDir + "\\" + name;

    /// <summary>Quoted so that Mono hands the child the argument unchanged.</summary>
    static string MonoQuote(string a) => "\"" + Regex.Replace(a, @"[\\""$`]", @"\$0") + "\"";
}
