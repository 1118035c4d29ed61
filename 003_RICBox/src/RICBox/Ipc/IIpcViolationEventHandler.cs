/*
 * Single callback notified when a collection of violations changes.
 */
using RICBox.Core;

namespace RICBox.Ipc;

internal interface IIpcViolationEventHandler
{
    void HandleViolationsCollectionChanged(ViolationCollectionChangedEventArgs e);
}
