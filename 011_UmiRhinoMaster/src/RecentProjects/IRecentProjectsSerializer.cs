/*
 * Reads and writes a sequence of recent project entries from and to a caller-supplied stream.
 */
namespace Umi.RhinoMaster.RecentProjects;

using System.Collections.Generic;

using System.IO;

public interface IRecentProjectsSerializer {
	IEnumerable<RecentProjectEntry> Deserialize(Stream stream);

	void Serialize(Stream stream, IEnumerable<RecentProjectEntry> entries);
}
