/*
 * Request message naming a UI element, with a callback that receives its UiState.
 */
namespace RICBox.Core.Events;

using System;

public class UiStateRequest
{
    public string? Name { get; init; }
    public Action<UiState>? Callback { get; init; }
}
