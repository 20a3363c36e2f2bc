/*
 * Three display states for a metric: hidden, disabled or available.
 */
namespace Umi.RhinoMaster.Viewer;

public enum MetricAvailability {
	Hidden,
	Disabled,
	Available
}
