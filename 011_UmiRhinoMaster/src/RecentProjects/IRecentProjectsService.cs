/*
 * Exposes the known recent projects, adds one by name and bundle path, and removes one by index.
 */
namespace Umi.RhinoMaster.RecentProjects;

public interface IRecentProjectsService {
	IEnumerable<RecentProjectEntry> CurrentlyKnownProjects { get; }

	void AddRecentProject(string name, string bundlePath);

	void RemoveRecentProject(int index);
}
