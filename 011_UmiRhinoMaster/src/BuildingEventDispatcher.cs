/*
 * Handles Rhino object add and delete events to keep the active context's buildings in step with
 * the document; both handlers do nothing while no context is active.
 */
namespace Umi.RhinoMaster;

using System.Linq;

using Rhino.DocObjects;

using Umi.RhinoServices.Buildings;
using Umi.RhinoServices.Context;
using Umi.RhinoServices.Extensions;

internal class BuildingEventDispatcher
{
  private readonly IContextService  contextService;
  private readonly BuildingResolver resolver;

  public BuildingEventDispatcher(BuildingResolver resolver, IContextService contextService)
  {
    this.contextService = contextService;
    this.resolver       = resolver;
  }

  public void OnBuildingAdded(object sender, RhinoObjectEventArgs e)
  {
    if (this.contextService.Context is not null && e.TheObject.IsOnUmiBuildingsLayer())
    {
      // Resolves just the added object's id with the context's building settings and template
      // library, and materializes the result before handing it to AddBuildings.
      var buildings = this.resolver
        .ResolveBuildings(new [] { e.ObjectId }, this.contextService.Context.BuildingSettings!, this.contextService.Context.TemplateLibrary!, true)
        .ToArray();

      this.contextService.Context.AddBuildings(buildings);
    }
  }

  public void OnBuildingDeleted(object sender, RhinoObjectEventArgs e)
  {
    this.contextService.Context?.DeleteBuilding(e.ObjectId);
  }
}
