/*
 * Forwards layer operations to RhinoServices' extension methods, looking each object up in the
 * document by its id first.
 */
using Rhino;
using Umi.RhinoServices.Extensions;

namespace Umi.RhinoMaster;

/// <summary>
/// The layer operations of RhinoServices' extensions, reached by object id.
/// </summary>
internal class UmiLayersManager : IUmiLayersManager
{
    public bool CreateUmiLayers(RhinoDoc doc) => doc.CreateUmiLayers();

    /// <summary>
    /// An id that FindId cannot resolve gives false rather than an exception, because the null
    /// result fails the comparison with true.
    /// </summary>
    public bool IsOnUmiBuildingsLayer(Guid objectId, RhinoDoc document, bool superlayerOnly = false) =>
        document.Objects.FindId(objectId)?.IsOnUmiBuildingsLayer(superlayerOnly) == true;

    public bool MoveObjectToBuildingsSuperlayer(Guid objectId, RhinoDoc document) =>
        document.Objects.FindId(objectId)?.MoveToBuildingsSuperlayer() == true;
}
