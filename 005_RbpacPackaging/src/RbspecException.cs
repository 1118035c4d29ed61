/*
 * Mirrors RbpkgException's three constructors as a distinct type, so catch blocks can tell the two
 * apart.
 */
using System;

namespace Rbpac.Packaging;

public class RbspecException : Exception
{
    public RbspecException()
    {
    }

    public RbspecException(string message) : base(message)
    {
    }

    public RbspecException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
