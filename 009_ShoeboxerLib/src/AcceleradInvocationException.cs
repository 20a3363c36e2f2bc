/*
 * Carries the exit code and standard error text of a missing or failed accelerad_rtrace run, and
 * its message says normal rtrace is used instead.
 */
using System;

namespace ShoeboxerLib
{
    internal class AcceleradInvocationException : Exception
    {
        public AcceleradInvocationException(int exitCode, string stderr) : 
            base($"accelerad_rtrace missing or failed (exit code {exitCode}: {stderr}), falling back to normal rtrace")
        {
            ExitCode = exitCode;
            StdErr = stderr;
        }

        /// <summary>
        /// Raw process results are kept so callers can inspect them apart from the message.
        /// </summary>
        public int ExitCode { get; }
        public string StdErr { get; }
    }
}
