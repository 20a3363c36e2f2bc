namespace Umi.RhinoMaster.Naming;

/// <summary>
/// Interface to the service that manages user names associated with particular Rhino objects.
/// </summary>
public interface IObjectNameService {
	/// <summary>
	/// Get the name of an object.
	/// </summary>
	/// <returns>
	/// The name of the object, or null if the object has no name.
	/// </returns>
	string? GetName(Guid objectId);

	/// <summary>
	/// Set the name of an object.
	/// </summary>
	/// <param name="name">The new name of the object.</param>
	/// <remarks>Setting the name to null removes the association with this object.</remarks>
	void SetName(Guid objectId, string? name);
}
