/*
 * Outcome of one bundle save: the success flag, the exception on failure (null on success), and
 * the warnings gathered along the way. The private constructor forces creation through Success or
 * Failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Umi.RhinoMaster.Saving;

public class SaveResult
{
    public static SaveResult Success(IEnumerable<string> warnings)
    {
        return new SaveResult(true, null, warnings);
    }

    public static SaveResult Failure(Exception exception, IEnumerable<string> warnings)
    {
        return new SaveResult(false, exception, warnings);
    }

    private SaveResult(bool succeeded, Exception exception, IEnumerable<string> warnings)
    {
        Exception = exception;
        Succeeded = succeeded;
        // ToArray takes a snapshot, so later changes to the caller's warning list do not show up
        // here.
        Warnings = warnings.ToArray();
    }

    public Exception Exception { get; }
    public bool Succeeded { get; }
    public string[] Warnings { get; }
}
