namespace Umi.RhinoMaster;

/// <summary>
/// Describes the mode of a text control.
/// </summary>
public enum TextMode {
	/// <summary>
	/// The control holds normal text.
	/// </summary>
	Normal,

	/// <summary>
	/// The control holds read-only text.
	/// </summary>
	ReadOnly,

	/// <summary>
	/// The control holds default text.
	/// </summary>
	DefaultValue,

	/// <summary>
	/// The control holds an error.
	/// </summary>
	Error,
}
