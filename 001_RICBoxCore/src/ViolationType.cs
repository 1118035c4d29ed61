/*
 * Severity categories of a violation; Optimal is zero and the default.
 */
namespace RICBox.Core;

public enum ViolationType
{
    Optimal,
    SpecSheet,
    Critical,
}
