/*
 * Presents one device's virtual memory through the VirtualMemory gRPC client held in the shared
 * IPC state: each read, write and count method builds one request tagged with the device id and
 * makes one blocking call. The memory properties are fetched once in the constructor, so the
 * state's client must already work when the object is built. Change notifications come in through
 * the internal handler interface and are put on the shared deferred queue instead of being raised
 * at once, so subscribers run when that queue is drained.
 */
using System;
using System.Collections.Generic;
using RICBox.Core;
using Ixtenor.Ipc.Generated.VirtualMemory;

namespace RICBox.Ipc;

internal interface IIpcVirtualMemoryEventHandler
{
    void HandleVirtualMemoryChanged(VirtualMemoryChangedEventArgs e);
}

public class IpcVirtualMemory : IVirtualMemory, IIpcVirtualMemoryEventHandler
{
    private readonly string _deviceId;
    private readonly IIpcState _state;

    public IpcVirtualMemory(string deviceId, IIpcState state)
    {
        // A null id becomes the empty string because protobuf string fields reject null; every
        // request below reuses this value.
        _deviceId = deviceId ?? string.Empty;
        _state = state;

        var virtualMemoryProps = _state.VirtualMemoryClient.GetVMProperties(new GetVMPropertiesRequest
        {
            DeviceId = _deviceId,
        });
        // Both values are only set here, so they stay as fetched at construction.
        HasMemTypes = virtualMemoryProps.HasMemTypes;
        MemoryNames = virtualMemoryProps.MemoryNames;
    }

    public event EventHandler<VirtualMemoryChangedEventArgs>? Changed;

    public bool HasMemTypes { get; }
    public IReadOnlyList<string> MemoryNames { get; }

    /// <summary>
    /// The collection expression copies the response's repeated Data field into a new array; a null
    /// memory name is sent as the empty string.
    /// </summary>
    public ulong[] Read(int length, string? memoryName = null)
        => [.._state.VirtualMemoryClient.ReadVM(new ReadVMRequest
        {
            DeviceId = _deviceId,
            Length = length,
            MemoryName = memoryName ?? string.Empty,
        }).Data];

    public ulong[] ReadAtOffset(int offset, int length, string? memoryName = null)
        => [.._state.VirtualMemoryClient.ReadVMAtOffset(new ReadVMAtOffsetRequest
        {
            DeviceId = _deviceId,
            Offset = offset,
            Length = length,
            MemoryName = memoryName ?? string.Empty,
        }).Data];

    public void Write(IEnumerable<ulong> data, string? memoryName = null)
    {
        var req = new WriteVMRequest
        {
            DeviceId = _deviceId,
            MemoryName = memoryName ?? string.Empty,
        };
        // Repeated protobuf fields are get-only properties, so the data is appended, not assigned.
        req.Data.AddRange(data);
        _state.VirtualMemoryClient.WriteVM(req);
    }

    public void WriteAtOffset(int offset, IEnumerable<ulong> data, string? memoryName = null)
    {
        var req = new WriteVMAtOffsetRequest
        {
            DeviceId = _deviceId,
            Offset = offset,
            MemoryName = memoryName ?? string.Empty,
        };
        req.Data.AddRange(data);
        _state.VirtualMemoryClient.WriteVMAtOffset(req);
    }

    public int GetRegisterCount(string? memoryName = null)
    {
        return _state.VirtualMemoryClient.GetVMRegisterCount(new GetVMRegisterCountRequest
        {
            DeviceId = _deviceId,
            MemoryName = memoryName ?? string.Empty,
        }).RegisterCount;
    }

    public int GetRegisterOffset(string? memoryName = null)
    {
        try
        {
            var res = _state.VirtualMemoryClient.GetVMRegisterOffset(new GetVMRegisterOffsetRequest
            {
                DeviceId = _deviceId,
                MemoryName = memoryName ?? string.Empty,
            });
            return (int)res.RegisterOffset;
        }
        catch (Grpc.Core.RpcException e)
        {
            // Method not implemented. Should mean that the property is 0.
            if (e.StatusCode == Grpc.Core.StatusCode.Unimplemented)
                return 0;
            // Any status other than Unimplemented is rethrown with its original stack trace.
            throw;
        }
    }

    public void HandleVirtualMemoryChanged(VirtualMemoryChangedEventArgs e)
    {
        // Changed is not raised here; the closure runs later when the deferred queue is drained,
        // and it reads Changed at that moment, so handlers added in between are called too.
        _state.DeferredQueue.Enqueue(() => { Changed?.Invoke(this, e); });
    }
}
