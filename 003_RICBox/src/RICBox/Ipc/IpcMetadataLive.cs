/*
 * Exposes a live IPC data field as metadata, adding no behaviour beyond the base class it extends.
 */
using System.Diagnostics;
using Ixtenor.Ipc.Generated;
using RICBox.Core;

namespace RICBox.Ipc
{
    [DebuggerDisplay("MetaDataLive({CanonicalName})")]
    public class IpcMetadataLive : IpcDataFieldLive, IMetadataLive
    {
        public IpcMetadataLive(IIpcState state, DataField datafield) : base(state, datafield)
        {
        }
    }
}
