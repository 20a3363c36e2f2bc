namespace Umi.RhinoMaster.Saving;

/// <summary>
/// Records which of three triggers started a save.
/// </summary>
public enum SaveInitiator {
	/// <summary>
	/// The save was issued as a command, probably through the quick save menu item.
	/// </summary>
	Command,

	/// <summary>
	/// The save is an automatic save and will be run at some point when the model is idle, or it is the initial automatic save after a brand new Rhino model is created.
	/// </summary>
	AutosaveOrRhinoShutdown,

	/// <summary>
	/// Initial save of a new UMI project, to get the filesystem structure ready.
	/// </summary>
	NewProjectInitialSave
}
