/*
 * One rule violation on a field: its message, type and warning flag.
 */
namespace RICBox.Core;
public interface IViolation
{
    string CanonicalName { get; }
    string Message { get; }
    ViolationType Type { get; }
    bool IsWarning { get; }
}
