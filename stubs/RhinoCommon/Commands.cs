// Stand-in for RhinoCommon (the Rhino host): commands, their registry and the host's own file commands, and plug-ins.
using System.Reflection;
using Rhino.DocObjects;

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3 }
    public enum RunMode { Interactive = 0, Scripted = 1 }

    [Flags]
    public enum Style { ScriptRunner = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        /// <summary>
        /// The style argument is dropped here, whereas RhinoCommon keeps it on the attribute for
        /// the host to read.
        /// </summary>
        public CommandStyleAttribute(Style styles) { }
    }

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(Result r) { CommandResult = r; }
        public Result CommandResult { get; }
    }

    /// <summary>A command registers itself by name when constructed; RhinoApp.RunScript finds it there.</summary>
    public abstract class Command
    {
        static readonly List<Command> registry = new();
        static readonly List<Command> running = new();

        protected Command()
        {
            lock (registry) registry.Add(this);
        }

        public abstract string EnglishName { get; }
        internal virtual Guid Id => GetType().GUID;
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        public static event EventHandler<CommandEventArgs> EndCommand;

        internal Result Run(RhinoDoc doc, RunMode mode)
        {
            lock (running) running.Add(this);
            var r = Result.Failure;
            try { r = RunCommand(doc, mode); }
            catch (Exception e) { RhinoApp.WriteLine($"{EnglishName}: {e.GetType().Name}: {e.Message}"); }
            finally { lock (running) running.Remove(this); }
            EndCommand?.Invoke(this, new CommandEventArgs(r));
            return r;
        }

        internal static Command Find(string name)
        {
            HostCommands.Register();
            lock (registry) return registry.LastOrDefault(c => string.Equals(c.EnglishName, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Ids of the running commands, innermost first.</summary>
        public static Guid[] GetCommandStack() { lock (running) return Enumerable.Reverse(running).Select(c => c.Id).ToArray(); }
        public static bool InCommand() { lock (running) return running.Count > 0; }
        /// <summary>
        /// englishName is ignored, so the English name always comes back; RhinoCommon gives the
        /// localized name when it is false.
        /// </summary>
        public static string LookupCommandName(Guid commandId, bool englishName)
        {
            lock (registry) return registry.FirstOrDefault(c => c.Id == commandId)?.EnglishName;
        }
    }

    /// <summary>Selects the visible objects the filter accepts.</summary>
    public abstract class SelCommand : Command
    {
        protected abstract bool SelFilter(RhinoObject rhObj);
        protected sealed override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var ids = doc.Objects.Where(o => o.Visible && SelFilter(o)).Select(o => o.Id).ToList();
            doc.Objects.Select(ids);
            RhinoApp.WriteLine(ids.Count == 1 ? "1 object added to selection." : $"{ids.Count} objects added to selection.");
            return Result.Success;
        }
    }

    /// <summary>The host's own commands: New, Open, Save and SaveAs, which the plug-ins script, and SelAll, SelNone and SelName
    /// for a command line to select objects with, and Box (corners x,y,z and an optional name) to add a box.</summary>
    internal class HostCommands : Command
    {
        static bool registered;
        readonly string name;
        readonly Func<RhinoDoc, Result> run;
        HostCommands(string name, Func<RhinoDoc, Result> run) { this.name = name; this.run = run; }
        public override string EnglishName => name;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode) => run(doc);
        internal override Guid Id => new(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(name)));

        internal static void Register()
        {
            if (registered) return;
            registered = true;
            _ = new[]
            {
                new HostCommands("New", _ => { RhinoDoc.Replace(null); return Result.Success; }),
                new HostCommands("Open", _ =>
                {
                    var path = RhinoApp.NextToken();
                    if (string.IsNullOrEmpty(path)) return Result.Cancel;
                    if (!File.Exists(path)) { RhinoApp.WriteLine($"File not found: {path}"); return Result.Failure; }
                    RhinoDoc.Replace(path);
                    return Result.Success;
                }),
                new HostCommands("Save", Save),
                new HostCommands("SaveAs", Save),
                new HostCommands("Box", d =>
                {
                    var c = new[] { RhinoApp.NextToken(), RhinoApp.NextToken() }.Select(w => w?.Split(',').Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
                    if (c[1] == null) return Result.Cancel;
                    string name = null;
                    Input.RhinoGet.GetString("Name", true, ref name);
                    d.Objects.Add(Geometry.Brep.CreateFromBox(new Geometry.BoundingBox(new Geometry.Point3d(c[0][0], c[0][1], c[0][2]), new Geometry.Point3d(c[1][0], c[1][1], c[1][2]))), new ObjectAttributes { Name = name });
                    return Result.Success;
                }),
                new HostCommands("SelAll", d => { d.Objects.Select(d.Objects.Where(o => o.Visible).Select(o => o.Id)); return Result.Success; }),
                new HostCommands("SelNone", d => { d.Objects.UnselectAll(); return Result.Success; }),
                new HostCommands("SelName", d =>
                {
                    var n = RhinoApp.NextToken();
                    if (n == null) return Result.Cancel;
                    d.Objects.Select(d.Objects.GetObjectList(new ObjectEnumeratorSettings { NameFilter = n }).Select(o => o.Id));
                    return Result.Success;
                }),
            };
        }

        /// <summary>Saves to the path given on the line, else to the document's own path.</summary>
        static Result Save(RhinoDoc doc)
        {
            var path = RhinoApp.NextToken();
            if (string.IsNullOrEmpty(path) || path.Equals("_Enter", StringComparison.OrdinalIgnoreCase)) path = doc.Path;
            if (string.IsNullOrEmpty(path)) return Result.Cancel;
            doc.Save(path);
            return Result.Success;
        }
    }
}

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { ErrorNoDialog = -1, Success = 1 }
    public enum PlugInLoadTime { AtStartup = 1, WhenNeeded = 2 }

    public abstract class PlugIn
    {
        public string Name => GetType().Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? GetType().Assembly.GetName().Name;
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        /// <summary>What the host does to load a plug-in: creates the commands its assembly declares, then calls OnLoad.</summary>
        public static LoadReturnCode Load(PlugIn plugIn, out string errorMessage)
        {
            errorMessage = "";
            foreach (var t in Types(plugIn.GetType().Assembly).Where(t => typeof(Commands.Command).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                try { Activator.CreateInstance(t); }
                catch (Exception e) { RhinoApp.WriteLine($"Command {t.Name} could not be created: {(e.InnerException ?? e).Message}"); }
            }
            try
            {
                return plugIn.OnLoad(ref errorMessage);
            }
            catch (Exception e)
            {
                errorMessage = (e.InnerException ?? e).ToString();
                return LoadReturnCode.ErrorNoDialog;
            }
        }

        static Type[] Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
        }
    }
}
