/*
 * Gathers the Rhino operations the services use behind one interface: the active document with its
 * name, path and model units, command and script execution, object lookup, prompting and
 * selection, saving, redrawing, message boxes and console output. Through IActiveDocModifiedSetter
 * it can also mark the active document as modified. RunScriptGetResult returns a Rhino Result
 * instead of RunScript's bool, and GetMultipleObjects returns its ObjRef array through an out
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Umi.RhinoServices.Buildings;

namespace Umi.RhinoServices.Facades
{
    public interface IRhinoFacade : IActiveDocModifiedSetter
    {
        RhinoDoc ActiveDoc { get; }

        UnitSystem ActiveDocModelUnitSystem { get; set; }

        string ActiveDocName { get; }

        string ActiveDocPath { get; }

        string CurrentDecimalSeparator { get; }

        int AddMaterial(RhinoDoc document, string name, Color color, bool reference);

        bool CommandNameStackContains(string fragment);

        Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects);

        bool InCommand();

        void InvokeOnMainApplicationWindow(Action action);

        void RedrawActiveView();

        RhinoObject ResolveObject(Guid id);

        bool RunScript(string commandText, bool echo);

        Result RunScriptGetResult(string commentText, bool echo);

        void Save(string path = null, bool interactive = true, bool echo = true);

        void SetSelection(IEnumerable<IUmiBuilding> buildings);

        MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage icon);

        void WriteLine(string text);
    }
}
