/*
 * Single callback signalling a configuration change; it carries no arguments.
 */
namespace RICBox.Ipc;

internal interface IIpcProductEventHandler
{
    void HandleConfigChanged();
}
