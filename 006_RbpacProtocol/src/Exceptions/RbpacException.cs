/*
 * Exception type for the Rbpac protocol code, excluded from code coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace Rbpac.Protocol.Exceptions;

[ExcludeFromCodeCoverage]
public class RbpacException : Exception
{
    public RbpacException()
    {
    }
    public RbpacException(string message) : base(message)
    {
    }

    /// <summary>
    /// Keeps the causing exception as InnerException for callers.
    /// </summary>
    public RbpacException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
