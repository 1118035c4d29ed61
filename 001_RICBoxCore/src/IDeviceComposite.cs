/*
 * Holds several devices in a dictionary keyed by a string.
 */
using System.Collections.Generic;

namespace RICBox.Core;

public interface IDeviceComposite
{
    Dictionary<string, IDevice> Devices { get; }
}
