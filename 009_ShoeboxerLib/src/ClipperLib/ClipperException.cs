/*
 * Defines the exception type for errors raised by the ClipperLib code.
 */
using System;

namespace ClipperLib
{
    internal class ClipperException : Exception
    {
        public ClipperException(string description) : base(description) { }
    }
}
