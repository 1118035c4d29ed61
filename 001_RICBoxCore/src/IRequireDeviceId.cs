/*
 * Makes DeviceId non-null and settable, hiding IHaveDeviceId's nullable getter.
 */
namespace RICBox.Core;

public interface IRequireDeviceId : IHaveDeviceId
{
    new string DeviceId { get; set; }
}
