namespace RICBox.Core;

/// <summary>
/// Data provided when a memory is changed.
/// </summary>
/// <param name="MemoryName">The memory in which the changes were made.</param>
/// <param name="Offset">The location at which the writing began.</param>
/// <param name="Data">The new data.</param>
public class VirtualMemoryChangedEventArgs : EventArgs
{
    public VirtualMemoryChangedEventArgs(string memoryName, int offset, ulong[] data, string? deviceId = null)
    {
        // The data array is kept, not copied, so the raiser and handlers share the same array.
        // DeviceId defaults to null.
        MemoryName = memoryName;
        Offset = offset;
        Data = data;
        DeviceId = deviceId;
    }

    public string MemoryName { get; }
    public int Offset { get; }
    public ulong[] Data { get; }
    public string? DeviceId { get; }
}
