using Rhino;

namespace Umi.RhinoMaster;

/// <summary>
/// Layer operations on the Umi building layers of a Rhino document.
/// </summary>
public interface IUmiLayersManager {
	bool CreateUmiLayers(RhinoDoc doc);

	/// <summary>
	/// Returns true if the object is on the Umi Buildings layer, or one of its sublayers.
	/// </summary>
	bool IsOnUmiBuildingsLayer(Guid objectId, RhinoDoc document, bool superlayerOnly = false);

	bool MoveObjectToBuildingsSuperlayer(Guid objectId, RhinoDoc document);
}
