// The host's part, as Rhino and Grasshopper do it: loads the part assemblies beside it, then runs the lines read from standard input.
using System.Globalization;
using System.Reflection;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.PlugIns;

static class Program
{
    static readonly Dictionary<string, Type> components = new(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<int, GH_Component> lines = new();
    static readonly GH_Document canvas = new();

    static void Main()
    {
        var types = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll").SelectMany(Types).Where(t => !t.IsAbstract).ToList();
        foreach (var t in types.Where(t => t.IsSubclassOf(typeof(PlugIn)))) Load(t);
        foreach (var t in types.Where(t => t.IsSubclassOf(typeof(GH_AssemblyInfo))))
        {
            var info = (GH_AssemblyInfo)Activator.CreateInstance(t);
            Console.WriteLine($"Grasshopper library {info.Name} ({info.AuthorName})");
        }
        foreach (var t in types.Where(t => t.IsSubclassOf(typeof(GH_Component)))) Register(t);

        string line;
        for (var n = 1; (line = Console.ReadLine()) != null; n++)
        {
            line = line.Trim();
            if (line.StartsWith("gh ")) Solve(n, line.Substring(3));
            else if (line.Length > 0 && !line.StartsWith("#")) RhinoApp.RunScript(line, true);
        }
        RhinoApp.Exit();
    }

    static IEnumerable<Type> Types(string file)
    {
        try { return Assembly.LoadFrom(file).GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        catch (BadImageFormatException) { return Type.EmptyTypes; }
    }

    /// <summary>As Rhino loads a plug-in: creates it, registers its commands and calls OnLoad; a failure is reported and the rest go on.</summary>
    static void Load(Type t)
    {
        try
        {
            var plugIn = (PlugIn)Activator.CreateInstance(t);
            var code = PlugIn.Load(plugIn, out var error);
            Console.WriteLine(code == LoadReturnCode.Success ? $"Plug-in {plugIn.Name} loaded" : $"Plug-in {t.FullName} failed to load: {error}");
        }
        catch (Exception e) { Console.WriteLine($"Plug-in {t.FullName} failed to load: {(e.InnerException ?? e).Message}"); }
    }

    /// <summary>As Grasshopper fills its toolbar: one instance of each component gives its name, nickname and icon (found also by class name).</summary>
    static void Register(Type t)
    {
        try
        {
            var c = (GH_Component)Activator.CreateInstance(t);
            _ = c.Icon_24x24;
            components[c.Name] = components[c.NickName] = components[t.Name] = t;
            Console.WriteLine($"Component {c.Name} ({c.NickName})");
        }
        catch (Exception e) { Console.WriteLine($"Component {t.FullName} failed to load: {(e.InnerException ?? e).Message}"); }
    }

    /// <summary>"Name Input=value ...": places the component, sets its inputs, solves it and prints its outputs and messages.</summary>
    static void Solve(int n, string text)
    {
        var words = Split(text, ' ');
        var name = string.Join(" ", words.TakeWhile(w => !w.Contains('=')));
        if (!components.TryGetValue(name, out var type)) { Console.WriteLine($"Unknown component: {name}"); return; }
        var c = (GH_Component)Activator.CreateInstance(type);
        canvas.AddObject(c);
        foreach (var w in words.SkipWhile(w => !w.Contains('=')))
        {
            var key = w.Substring(0, w.IndexOf('='));
            var p = c.Params.Input.FirstOrDefault(x => Is(x, key));
            if (p == null) { Console.WriteLine($"{c.Name} has no input {key}"); return; }
            p.PersistentData.Clear();
            Fill(p.PersistentData, w.Substring(key.Length + 1));
        }
        var open = System.Windows.Forms.Application.OpenForms.Count;
        c.ComputeData();
        // As the user waits in Grasshopper: windows the solve opened (a progress window) run until they close, a minute at most.
        for (var end = DateTime.Now.AddMinutes(1); System.Windows.Forms.Application.OpenForms.Count > open && DateTime.Now < end; Thread.Sleep(10))
            System.Windows.Forms.Application.DoEvents();
        lines[n] = c;
        Console.WriteLine($"[{n}] {c.Name}");
        foreach (var p in c.Params.Output)
            Console.WriteLine($"  {p.NickName}:" + string.Concat(p.VolatileData.Paths.Select((path, b) =>
                $" {path} " + string.Join(", ", p.VolatileData.Branches[b].Select(g => g?.ToString() ?? "<null>")))));
        foreach (var level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
            foreach (var m in c.RuntimeMessages(level)) Console.WriteLine($"  {level}: {m}");
    }

    static bool Is(GH_Param p, string key) => key.Equals(p.Name, StringComparison.OrdinalIgnoreCase) || key.Equals(p.NickName, StringComparison.OrdinalIgnoreCase);

    /// <summary>"$N.Output" takes that output of line N, branches and all; else branches are split by | and items by commas.</summary>
    static void Fill(GH_Structure<object> data, string value)
    {
        if (value.StartsWith("$"))
        {
            var dot = value.IndexOf('.');
            var from = lines[int.Parse(value.Substring(1, dot - 1))].Params.Output.First(p => Is(p, value.Substring(dot + 1))).VolatileData;
            for (var b = 0; b < from.PathCount; b++) data.AppendRange(from.Branches[b], from.Paths[b]);
            return;
        }
        var branches = Split(value, '|');
        for (var b = 0; b < branches.Count; b++) data.AppendRange(Split(branches[b], ',').SelectMany(Value), new GH_Path(b));
    }

    /// <summary>"quoted" is text, @name the document objects of that name (by id), then ids, booleans, numbers, and text.</summary>
    static IEnumerable<object> Value(string s)
    {
        if (s.StartsWith("\"")) return new[] { s.Trim('"') };
        if (s.StartsWith("@")) return RhinoDoc.ActiveDoc.Objects.Where(o => o.Name == s.Substring(1)).Select(o => (object)o.Id);
        if (Guid.TryParse(s, out var id)) return new object[] { id };
        if (bool.TryParse(s, out var b)) return new object[] { b };
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return new object[] { d };
        return new[] { s };
    }

    /// <summary>Splits at sep outside double quotes; quotes are kept.</summary>
    static List<string> Split(string s, char sep)
    {
        var parts = new List<string> { "" };
        var quoted = false;
        foreach (var ch in s)
        {
            if (ch == '"') quoted = !quoted;
            if (ch == sep && !quoted) parts.Add("");
            else parts[parts.Count - 1] += ch;
        }
        return sep == ' ' ? parts.Where(p => p.Length > 0).ToList() : parts;
    }
}
