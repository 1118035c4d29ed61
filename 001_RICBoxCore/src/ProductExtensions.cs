/*
 * Resolves the devices of a product, looking inside a composite device when the product has one.
 */
namespace RICBox.Core;

public static class ProductExtensions
{
    public static IDevice GetDevice(this IProduct product, string? deviceId)
    {
        // A child device is looked up only for a composite with a non-blank id; any other case
        // returns the product's own device.
        if (product.Device is IDeviceComposite composite)
        {
            if (!string.IsNullOrWhiteSpace(deviceId))
            {
                return composite.Devices[deviceId];
            }

            return product.Device;
        }

        return product.Device;
    }

    /// <summary>
    /// Get the devices for the product
    /// </summary>
    public static IEnumerable<IDevice> GetDevices(this IProduct product)
    {
        if (product.Device is IDeviceComposite composite)
        {
            // Yields only the composite's children, never the composite itself.
            foreach (var (_, device) in composite.Devices)
            {
                yield return device;
            }
        }
        else
        {
            yield return product.Device;
        }
    }
}
