/*
 * Enumerates the two building event kinds, Add and Remove.
 */
namespace Umi.RhinoMaster.GeometryPreviewing;

public enum BuildingEventType {
	Add,
	Remove
}
