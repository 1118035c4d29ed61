using System.Reflection;
using DevExpress.Xpf.Diagram;
using RICBox.Core;

namespace RICBox.UI.WPF.Diagrams.Tools;

/// <summary>
/// Builds device-qualified names so the same diagram can serve several devices.
/// </summary>
public static class Helpers
{
    /// <summary>
    /// Throws if the object has no public instance property with this name; a non-string value
    /// yields null.
    /// </summary>
    public static string GetCanonicalName(DiagramControl diagram, object obj, string propertyName = "CanonicalName")
    {
        // Get canonical name from object
        var canonicalName = obj.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).GetValue(obj) as string;

        // Get device from diagram
        var device = diagram.DataContext as IHaveDeviceId;

        // Prepend device to canonical name when device is not null and canonical name is not null or whitespace
        if (device is not null && !string.IsNullOrWhiteSpace(canonicalName) && !string.IsNullOrWhiteSpace(device.DeviceId))
            canonicalName = device.DeviceId + "." + canonicalName;

        // Return canonical name
        return canonicalName;
    }

    /// <summary>
    /// Same prefixing rule as GetCanonicalName, applied to ElementName.
    /// </summary>
    public static string GetElementName(DiagramControl diagram, IControllableElement obj)
    {
        // Get element name from object
        var name = obj.ElementName;

        // Get device from diagram
        var device = diagram.DataContext as IHaveDeviceId;

        // Prepend device to element name when device is not null and element name is not null or whitespace
        if (device is not null && !string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(device.DeviceId))
            name = device.DeviceId + "." + name;

        // Return element name
        return name;
    }
}
