/*
 * Request message holding a UI request kind, a name and a value.
 */
namespace RICBox.Core.Events;


public class UiMediatorRequest
{
    public UiMediator.RequestKind Kind { get; init; }
    public string? Name { get; init; }
    public string? Value { get; init; }
}
