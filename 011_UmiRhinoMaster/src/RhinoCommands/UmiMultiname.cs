/*
 * Gives the selected Brep and extrusion objects sequential names, each made of a typed prefix and
 * a zero-padded index, in selection order.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Umi.RhinoMaster.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("24e6f951-ff9f-4276-a0c9-783b72208344")]
    public class UmiMultiname : Command
    {
        public override string EnglishName
        {
            get
            {
                return "UmiMultiname";
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ObjRef[] objects;
            var result = RhinoGet.GetMultipleObjects("Select objects to rename", false, ObjectType.Brep | ObjectType.Extrusion, out objects);

            if (result != Result.Success)
            {
                return result;
            }

            var getstring = new GetString();
            getstring.SetCommandPrompt("Enter name prefix");

            // GetLiteralString takes the whole typed line, spaces included, as the prefix; any
            // other result, such as Escape, ends the command with Nothing.
            if (getstring.GetLiteralString() != GetResult.String)
            {
                return Result.Nothing;
            }

            var baseName = getstring.StringResult();

            // Indices are padded to the width of the object count. For example, 12 objects give 2
            // digits and the format {0} {1:D2}, so the prefix Tower produces Tower 01 through
            // Tower 12.
            var digitsNeeded = objects.Length.ToString().Length;
            var format = "{0} {1:D" + digitsNeeded.ToString() + "}";

            for (var i = 0; i < objects.Length; i++)
            {
                var rhinoObj = objects[i].Object();
                rhinoObj.Attributes.Name = string.Format(format, baseName, i + 1);
                // CommitChanges writes the edited attributes back to the document object; without
                // it the new name is not kept.
                rhinoObj.CommitChanges();
            }

            RhinoApp.WriteLine("{0} object names set.", objects.Length);

            return Result.Success;
        }
    }
}
