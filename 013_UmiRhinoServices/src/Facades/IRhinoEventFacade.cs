/*
 * Declares instance events matching Rhino's object add, delete, undelete, select, deselect,
 * deselect-all, end-of-save and idle notifications. They use Rhino's own event-args types.
 */
using System;
using Rhino.DocObjects;

namespace Umi.RhinoServices.Facades
{
    public interface IRhinoEventFacade
    {
        event EventHandler<RhinoObjectEventArgs> AddRhinoObject;

        event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;

        event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;

        event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;

        event EventHandler<Rhino.DocumentSaveEventArgs> EndSaveDocument;

        event EventHandler Idle;

        event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;

        event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
    }
}
