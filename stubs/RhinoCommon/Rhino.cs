// Stand-in for RhinoCommon (the Rhino host): the application (command line, scripts) and the document with its events.
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public enum UnitSystem { Meters = 4 }

    public static class RhinoMath
    {
        internal const double UnsetValue = -1.23432101234321E+308;
        internal const double ZeroTolerance = 2.3283064365386963E-10;
        internal const double SqrtEpsilon = 1.490116119385E-08;
        internal const double DefaultAngleTolerance = Math.PI / 180;
        public const double DefaultTolerance = 0.001;
        public static bool EpsilonEquals(double x, double y, double epsilon) => Math.Abs(x - y) <= epsilon;
    }

    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs() { }
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        internal DocumentOpenEventArgs() { }
    }

    public class DocumentSaveEventArgs : DocumentEventArgs
    {
        internal DocumentSaveEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
        /// <summary>
        /// Always false in this stub; in Rhino it is true when the save only exports the selected
        /// objects.
        /// </summary>
        public bool ExportSelected => false;
    }

    /// <summary>The host application: its command line runs scripts of registered commands whose prompts read the rest of the line.</summary>
    public static class RhinoApp
    {
        [ThreadStatic] static Stack<Queue<string>> inputs;
        [ThreadStatic] static int depth;

        /// <summary>
        /// In this stub Idle is raised only when an outermost RunScript ends, not each time the
        /// host goes idle as in Rhino.
        /// </summary>
        public static event EventHandler Idle;
        public static event EventHandler Closing;

        /// <summary>
        /// Messages go to the console in this stub, not to Rhino's command-line history.
        /// </summary>
        public static void Write(string message) => Console.Write(message);
        public static void WriteLine() => Console.WriteLine();
        public static void WriteLine(string message) => Console.WriteLine(message);
        public static void WriteLine(string format, object arg0) => Console.WriteLine(format, arg0);
        public static void WriteLine(string format, object arg0, object arg1) => Console.WriteLine(format, arg0, arg1);
        /// <summary>
        /// Always IntPtr.Zero in this stub; in Rhino it is the handle of the main window.
        /// </summary>
        public static IntPtr MainWindowHandle() => IntPtr.Zero;
        /// <summary>There is no UI thread here: the method runs at once on the calling thread.</summary>
        public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);

        /// <summary>Runs each command named on the line in turn (leading -, _ and ! ignored), in scripted mode; the words after a
        /// command answer its prompts. Idle is raised once the outermost script (of this thread) has run.</summary>
        public static bool RunScript(string script, bool printEcho)
        {
            var tokens = new Queue<string>(Tokenize(script));
            (inputs ??= new Stack<Queue<string>>()).Push(tokens);
            depth++;
            var ok = true;
            try
            {
                while (tokens.Count > 0)
                {
                    var name = tokens.Dequeue().TrimStart('-', '_', '!');
                    if (name.Length == 0 || name.Equals("Enter", StringComparison.OrdinalIgnoreCase)) continue;
                    var command = Command.Find(name);
                    if (command == null) { WriteLine($"Unknown command: {name}"); ok = false; break; }
                    if (printEcho) WriteLine($"Command: {command.EnglishName}");
                    command.Run(RhinoDoc.ActiveDoc, RunMode.Scripted);
                }
            }
            finally
            {
                inputs.Pop();
                depth--;
            }
            if (depth == 0) Idle?.Invoke(null, EventArgs.Empty);
            return ok;
        }

        /// <summary>Raises Closing as the host does when it shuts down.</summary>
        public static void Exit() => Closing?.Invoke(null, EventArgs.Empty);

        static IEnumerable<string> Tokenize(string s)
        {
            var sb = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (var ch in s ?? "")
            {
                if (ch == '"') { quoted = !quoted; any = true; }
                else if (char.IsWhiteSpace(ch) && !quoted) { if (any) yield return sb.ToString(); sb.Clear(); any = false; }
                else { sb.Append(ch); any = true; }
            }
            if (any) yield return sb.ToString();
        }

        /// <summary>The next word of the running script, or null when the line is used up (or no script runs).</summary>
        internal static string NextToken() => inputs?.Count > 0 && inputs.Peek().Count > 0 ? inputs.Peek().Dequeue() : null;
    }

    public class RhinoDoc
    {
        internal RhinoDoc()
        {
            Objects = new ObjectTable(this); Layers = new LayerTable(this);
            Layers.Add(new Layer { Name = "Default" });
        }

        public static RhinoDoc ActiveDoc { get; internal set; } = new();
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public MaterialTable Materials { get; } = new();
        public ViewTable Views { get; } = new();
        public bool Modified { get; set; }
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        /// <summary>File name of the document, empty while untitled.</summary>
        public string Name => string.IsNullOrEmpty(Path) ? "" : System.IO.Path.GetFileName(Path);
        public string Path { get; internal set; }

        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<DocumentEventArgs> NewDocument;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;
        public static event EventHandler<DocumentSaveEventArgs> BeginSaveDocument;
        public static event EventHandler<DocumentSaveEventArgs> EndSaveDocument;

        internal void OnAdd(RhinoObject o) => AddRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnDelete(RhinoObject o) => DeleteRhinoObject?.Invoke(this, new RhinoObjectEventArgs(o));
        internal void OnSelect(RhinoObject[] objects, bool selected)
        {
            if (objects.Length > 0) (selected ? SelectObjects : DeselectObjects)?.Invoke(this, new RhinoObjectSelectionEventArgs(objects, selected));
        }
        internal void OnDeselectAll() => DeselectAllObjects?.Invoke(this, new RhinoDeselectAllObjectsEventArgs());

        /// <summary>Closes the active document and makes a new one active: empty, or read from path.</summary>
        internal static void Replace(string path)
        {
            CloseDocument?.Invoke(ActiveDoc, new DocumentEventArgs());
            var doc = new RhinoDoc();
            if (path == null)
            {
                ActiveDoc = doc;
                NewDocument?.Invoke(doc, new DocumentEventArgs());
                return;
            }
            ActiveDoc = doc;
            FileIO.DocumentFile.Read(doc, path);
            doc.Path = path;
            doc.Modified = false;
            EndOpenDocument?.Invoke(doc, new DocumentOpenEventArgs());
        }

        internal void Save(string path)
        {
            BeginSaveDocument?.Invoke(this, new DocumentSaveEventArgs(path));
            FileIO.DocumentFile.Write(this, path);
            Path = path;
            Modified = false;
            EndSaveDocument?.Invoke(this, new DocumentSaveEventArgs(path));
        }
    }
}
