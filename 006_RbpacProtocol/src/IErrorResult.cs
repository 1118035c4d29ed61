/*
 * Exposes the message text that an error result carries.
 */
namespace Rbpac.Protocol;

public interface IErrorResult
{
    string Message { get; }
}
