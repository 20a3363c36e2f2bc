/*
 * Reads and writes the name attribute of an object in Rhino's active document, looked up by ID.
 * After a rename is committed, any building with that ID in the current context is rebuilt, if a
 * context exists. An unknown ID reads as null and is ignored on write.
 */
using System;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Facades;

namespace Umi.RhinoMaster.Naming
{
    public class ObjectNameService : IObjectNameService
    {
        private readonly IContextService contextService;
        private readonly IRhinoFacade rhino;

        public ObjectNameService(IContextService contextService, IRhinoFacade rhino)
        {
            this.contextService = contextService;
            this.rhino = rhino;
        }

        public string GetName(Guid objectId)
        {
            // Returns null when there is no active document or no object with that ID.
            var obj = rhino.ActiveDoc?.Objects.FindId(objectId);
            return obj?.Name;
        }

        public void SetName(Guid objectId, string name)
        {
            var obj = rhino.ActiveDoc.Objects.FindId(objectId);
            if (obj is null)
                return;
            obj.Attributes.Name = name;
            obj.CommitChanges();

            if (contextService.Context is null)
                return;

            contextService.Context.RebuildBuildings(b => b.Id == objectId);
        }
    }
}
