namespace Umi.RhinoMaster.Viewer;

/// <summary>
/// The available resolution settings.
/// </summary>
public enum MetricResolution {
	/// <summary>
	/// Unknown is the first member, so it is the enum's default value.
	/// </summary>
	Unknown,

	Yearly,
	Monthly,
	Weekly,
	Daily,
	Hourly,
	None
}
