/*
 * Single callback that delivers a diffs-changed notification to its receiver.
 */
using RICBox.Core;

namespace RICBox.Ipc;
internal interface IIpcDiffsChangedEventHandler
{
    void HandleDiffsChanged(DiffsChangedEventArgs e);
}
