/*
 * Callbacks a live data field receives when its properties, options, lock state or active state
 * change.
 */
using System.ComponentModel;
using RICBox.Core;

namespace RICBox.Ipc;
internal interface IIpcDataFieldLiveEventHandler
{
    void HandlePropertyChanged(PropertyChangedEventArgs e);
    void HandleOptionsChanged();
    void HandleLockChanged();
    void HandleIsActiveChanged();
}
