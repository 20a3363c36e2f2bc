using System;

namespace Umi.RhinoMaster.Saving;

/// <summary>
/// Provides a means for the plug-in to determine whether save hooks should be bypassed or not.
/// </summary>
public interface ISaveHookBypasser {
	/// <summary>
	/// Gets whether save hooks should be bypassed or not.
	/// </summary>
	public bool BypassSaveHooks { get; }

	/// <summary>
	/// Creates a context for which the value of <see cref="BypassSaveHooks"/> is known.
	/// </summary>
	IDisposable CreateBypassContext();
}
