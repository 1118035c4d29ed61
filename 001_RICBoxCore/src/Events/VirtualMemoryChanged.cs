/*
 * Event message for changed memory words at an offset, optionally tagged with a device; Data keeps
 * the passed array itself, not a copy.
 */
namespace RICBox.Core.Events;


public class VirtualMemoryChanged(string memoryName, int offset, ulong[] data, string? deviceId = null)
{
    public string MemoryName { get; init; } = memoryName;
    public int Offset { get; init; } = offset;
    public ulong[] Data { get; init; } = data;
    public string? DeviceId { get; init; } = deviceId;
}
