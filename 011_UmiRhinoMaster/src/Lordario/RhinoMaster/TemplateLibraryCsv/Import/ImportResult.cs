/*
 * Holds the outcome of a library import: either the exception that stopped it, with an empty
 * warning list, or the built library together with its warnings.
 */
using Basilisk.Core;

namespace Umi.RhinoMaster.TemplateLibraryCsv.Import;

public class ImportResult
{
    public ImportResult(Exception exception)
    {
        Error = exception;
        Warnings = Array.Empty<string>();
    }

    public ImportResult(Library library, List<string> warnings)
    {
        this.Library = library;
        this.Warnings = warnings;
    }

    public Exception? Error { get; }
    public Library? Library { get; }
    public IReadOnlyList<string> Warnings { get; }
}
