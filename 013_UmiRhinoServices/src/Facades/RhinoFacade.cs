/*
 * Exposes RhinoCommon static calls and the active document through IRhinoFacade instance members.
 * This covers document properties, materials, command queries, scripting, saving, selection,
 * message boxes and command-line output. Most members read RhinoDoc.ActiveDoc at call time rather
 * than holding a document, so they act on whichever document is active at that moment.
 * RunScriptGetResult and Save are both built on RunScript.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Input;
using System.Drawing;
using System.Windows;
using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices.Facades
{
    public class RhinoFacade : IRhinoFacade, IActiveDocModifiedSetter
    {
        /// <summary>
        /// Read fresh on every access. Most members below dereference it without a null check, so
        /// they require an open document.
        /// </summary>
        public RhinoDoc ActiveDoc => RhinoDoc.ActiveDoc;

        public UnitSystem ActiveDocModelUnitSystem
        {
            get => ActiveDoc.ModelUnitSystem;
            set => ActiveDoc.ModelUnitSystem = value;
        }

        public string ActiveDocName => ActiveDoc.Name;

        public string ActiveDocPath => ActiveDoc.Path;

        public string CurrentDecimalSeparator =>
            System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        /// <summary>
        /// Both the diffuse and the specular colour are set to the given colour. The return value
        /// is the index that the document's material table assigns to the new material.
        /// </summary>
        public int AddMaterial(RhinoDoc document, string name, System.Drawing.Color color, bool reference)
        {
            var material = new Material
            {
                Name = name,
                DiffuseColor = color,
                SpecularColor = color
            };
            return document.Materials.Add(material, reference);
        }

        public bool CommandNameStackContains(string fragment)
        {
            var commands = Command.GetCommandStack();
            // A null command stack counts as no match. For each running command, its looked-up
            // name is tested with a case-sensitive substring match.
            return commands is not null && commands.Any(id => Command.LookupCommandName(id, false).Contains(fragment));
        }

        public Result GetMultipleObjects(
            string prompt,
            bool acceptNothing,
            ObjectType filter,
            out ObjRef[] rhObjects) => RhinoGet.GetMultipleObjects(prompt, acceptNothing, filter, out rhObjects);

        public bool InCommand() => Command.InCommand();

        public void InvokeOnMainApplicationWindow(Action action)
            => RhinoApp.InvokeOnUiThread(action);

        public void RedrawActiveView()
        {
            ActiveDoc?.Views.ActiveView?.Redraw();
        }
        public RhinoObject? ResolveObject(Guid id) => ActiveDoc.Objects.FindId(id);

        public bool RunScript(string commandText, bool echo)
            => RhinoApp.RunScript(commandText, echo);

        public Result RunScriptGetResult(string commandText, bool echo)
        {
            Result? commandResult = null;
            // Captures the result of whichever command ends while RunScript runs. If several
            // commands end, the last one wins; if none ends, the method reports Failure.
            var eventHandler = new EventHandler<CommandEventArgs>((s, e) =>
                commandResult = e.CommandResult);
            Command.EndCommand += eventHandler;
            RunScript(commandText, echo);
            // Detached immediately after the run, so later commands cannot overwrite the captured
            // result.
            Command.EndCommand -= eventHandler;
            return commandResult ?? Result.Failure;
        }

        public void Save(string? path = null, bool interactive = true, bool echo = true)
        {
            // "-Save" is Rhino's command-line form, which runs without the save dialog; "_Save" is
            // the normal form.
            var command = interactive ? "_Save" : "-Save";
            // The path is quoted so that spaces stay inside one argument. For example, a path
            // ending in "Site A.3dm" becomes -Save "…Site A.3dm". With no path given, the active
            // document's current path is used.
            command += " \"" + (path ?? RhinoDoc.ActiveDoc.Path) + "\"";
            RunScript(command, echo);
        }

        public void SetActiveDocModified()
        {
            // Does nothing when no document is open, unlike most members here.
            if (ActiveDoc is not null)
                ActiveDoc.Modified = true;
        }

        public void SetSelection(IEnumerable<IUmiBuilding> buildings)
            => ActiveDoc.SetSelectionTo(buildings);

        public MessageBoxResult ShowMessageBox(
            string message,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon)
            => System.Windows.MessageBox.Show(message, caption, button, icon);

        public void WriteLine(string text)
            => RhinoApp.WriteLine(text);

    }
}
