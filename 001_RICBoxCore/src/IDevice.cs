/*
 * Groups one device's register map, live fields, violations, virtual memory, programmer, diffs,
 * driver info, connection state and optional id.
 */
namespace RICBox.Core;


public interface IDevice
{
    IRegisterMap RegisterMap { get; }
    IDataFieldLiveMap DataFields { get; }
    IViolationCollector Violations { get; }
    IVirtualMemory VirtualMemory { get; }
    IRegisterProgrammer Programmer { get; }
    IDiffManager Diffs { get; }
    string? DeviceId { get; }
    DriverInfo DriverInfo { get; }
    bool IsConnected { get; }
}
