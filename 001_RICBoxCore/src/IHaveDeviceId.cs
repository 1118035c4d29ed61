/*
 * Exposes a device id that may be null.
 */
namespace RICBox.Core;


public interface IHaveDeviceId
{
    string? DeviceId { get; }
}
