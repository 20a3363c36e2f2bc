/*
 * Re-raises Rhino's static document and application events as instance events of the same names,
 * so subscribers attach to an IRhinoEventFacade object instead of RhinoDoc or RhinoApp. Connect
 * attaches one private handler to each static event. Each handler passes the original sender and
 * arguments on to this instance's event. Disconnect removes the same handlers. Nothing is raised
 * until Connect has run, and every extra Connect adds another subscription, so each event would
 * then be relayed more than once.
 */
using Rhino;
using Rhino.DocObjects;

namespace Umi.RhinoServices.Facades
{
    internal class RhinoEventFacade : IRhinoEventFacade
    {
        /// <summary>
        /// These events stay null until someone subscribes, which is why every handler below
        /// invokes them with the null-conditional operator.
        /// </summary>
        public event EventHandler<RhinoObjectEventArgs>? AddRhinoObject;
        public event EventHandler<DocumentEventArgs>? CloseDocument;
        public event EventHandler<RhinoObjectEventArgs>? DeleteRhinoObject;
        public event EventHandler<RhinoDeselectAllObjectsEventArgs>? DeselectAllObjects;
        public event EventHandler<RhinoObjectSelectionEventArgs>? DeselectObjects;
        public event EventHandler<DocumentSaveEventArgs>? EndSaveDocument;
        public event EventHandler? Idle;
        public event EventHandler<RhinoObjectSelectionEventArgs>? SelectObjects;
        public event EventHandler<RhinoObjectEventArgs>? UndeleteRhinoObject;

        public void Connect()
        {
            RhinoDoc.AddRhinoObject += OnAddRhinoObject;
            RhinoDoc.CloseDocument += OnCloseDocument;
            RhinoDoc.DeleteRhinoObject += OnDeleteRhinoObject;
            RhinoDoc.DeselectAllObjects += OnDeselectAllObjects;
            RhinoDoc.DeselectObjects += OnDeselectObjects;
            RhinoDoc.EndSaveDocument += OnEndSaveDocument;
            // Idle is the only event here taken from RhinoApp; all the others come from RhinoDoc.
            RhinoApp.Idle += OnIdle;
            RhinoDoc.SelectObjects += OnSelectObjects;
            RhinoDoc.UndeleteRhinoObject += OnUndeleteRhinoObject;
        }

        /// <summary>
        /// Removes exactly the handlers added by Connect. The static events hold delegates that
        /// reference this instance, so while they stay attached the facade stays reachable and
        /// keeps relaying.
        /// </summary>
        public void Disconnect()
        {
            RhinoDoc.AddRhinoObject -= OnAddRhinoObject;
            RhinoDoc.CloseDocument -= OnCloseDocument;
            RhinoDoc.DeleteRhinoObject -= OnDeleteRhinoObject;
            RhinoDoc.DeselectAllObjects -= OnDeselectAllObjects;
            RhinoDoc.DeselectObjects -= OnDeselectObjects;
            RhinoDoc.EndSaveDocument -= OnEndSaveDocument;
            RhinoApp.Idle -= OnIdle;
            RhinoDoc.SelectObjects -= OnSelectObjects;
            RhinoDoc.UndeleteRhinoObject -= OnUndeleteRhinoObject;
        }

        private void OnAddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            AddRhinoObject?.Invoke(sender, e);
        }

        private void OnCloseDocument(object sender, DocumentEventArgs e)
        {
            CloseDocument?.Invoke(sender, e);
        }

        private void OnDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            DeleteRhinoObject?.Invoke(sender, e);
        }

        private void OnDeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            DeselectAllObjects?.Invoke(sender, e);
        }

        private void OnDeselectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            DeselectObjects?.Invoke(sender, e);
        }

        private void OnEndSaveDocument(object sender, DocumentSaveEventArgs e)
        {
            EndSaveDocument?.Invoke(sender, e);
        }

        private void OnIdle(object sender, EventArgs e)
        {
            Idle?.Invoke(sender, e);
        }

        private void OnSelectObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            SelectObjects?.Invoke(sender, e);
        }

        private void OnUndeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            UndeleteRhinoObject?.Invoke(sender, e);
        }
    }
}
