/*
 * Single callback that delivers a value change of live data fields.
 */
using RICBox.Core;

namespace RICBox.Ipc;

internal interface IIpcDataFieldLiveMapEventHandler
{
    void HandleValueChanged(DataFieldLiveChangedEventArgs e);
}
