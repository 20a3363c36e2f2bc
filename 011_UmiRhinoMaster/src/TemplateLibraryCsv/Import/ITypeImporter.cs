/*
 * Imports data found at a file path into the given Library.
 */
using Basilisk.Core;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Import;

public interface ITypeImporter {
	void Import(string path, Library library);
}
