/*
 * Defines an exception with optional message and inner exception, each constructor passing its
 * arguments to System.Exception.
 */
using System;

namespace Rbpac.Packaging;

public class RbpkgException : Exception
{
    public RbpkgException()
    {
    }

    public RbpkgException(string message) : base(message)
    {
    }

    public RbpkgException(string message, System.Exception innerException) : base(message, innerException)
    {
    }
}
