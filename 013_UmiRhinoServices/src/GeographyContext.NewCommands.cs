using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoServices;

/// <summary>
/// Finds context objects by their fixed layer paths in one document.
/// </summary>
public class GeographyContext
{
    /// <summary>
    /// The document is fixed at construction; queries never follow a later active document.
    /// </summary>
    readonly RhinoDoc doc;

    /// <summary>
    /// The doc is stored without a null check, so a null doc only fails at the first query.
    /// </summary>
    public GeographyContext(RhinoDoc doc)
    {
        this.doc = doc;
    }

    /// <summary>
    /// Returns all objects tagged as part of the Site boundary
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] SiteBoundary(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.SiteBoundary, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Streets
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] Streets(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.Streets, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Parks
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] Parks(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.Parks, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Thermal ThermalBoundaries
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] ThermalBoundaries(bool ignoreHidden = true) =>
        doc.LayerTreeObjects(UmiLayers.LayerPaths.ThermalBoundaries, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Shading
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] Shading(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.Shading, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Trees
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] Trees(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.Trees, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Water bodies
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] WaterBodies(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.WaterBodies, ignoreHidden).ToArray();

    /// <summary>
    /// Returns all objects tagged as part of the Irrigated land
    /// </summary>
    /// <param name="ignoreHidden">
    /// If set to true, only visible objects are returned.<br/>
    /// If set to false, all objects are returned, even if hidden.</param>
    public RhinoObject[] IrrigatedLand(bool ignoreHidden = true) => doc.LayerTreeObjects(UmiLayers.LayerPaths.IrrigatedLand, ignoreHidden).ToArray();
}
