/*
 * Builds a ContextResolution for a document from a project name, a database, project settings
 * given as a path or an object, and library, weather and auxiliary paths.
 */
using Rhino;
using Umi.Core;
using Umi.RhinoServices.Conversion;

namespace Umi.RhinoServices.Context
{
    internal interface IContextResolver
    {
        ContextResolution ResolveContext(RhinoDoc doc,
            string projectName,
            IUmiDatabaseInterface database,
            PathOrObject<ProjectSettings> projectSettings,
            string templateLibraryPath,
            string weatherFilePath,
            string auxFilePath);
    }
}
