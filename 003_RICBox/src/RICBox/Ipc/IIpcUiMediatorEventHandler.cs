/*
 * Single callback that delivers a UI state request to its receiver.
 */
using RICBox.Core;
using Ixtenor.Ipc.Generated.App;

namespace RICBox.Ipc;

internal interface IIpcUiMediatorEventHandler
{
    void HandleUiStateRequest(UiRequestEventArgs e);
}
