/*
 * Request message naming one UI function to invoke.
 */
namespace RICBox.Core.Events;


public class UiInvokeFunctionRequest
{
    public string? Name { get; init; }
}
