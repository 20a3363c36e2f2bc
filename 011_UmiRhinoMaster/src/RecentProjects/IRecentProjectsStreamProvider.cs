/*
 * Supplies one stream for reading and another for writing recent projects data.
 */
using System.IO;

namespace Umi.RhinoMaster.RecentProjects;

public interface IRecentProjectsStreamProvider {
	Stream CreateDeserializationStream();
	Stream CreateSerializationStream();
}
