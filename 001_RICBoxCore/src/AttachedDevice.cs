namespace RICBox.Core
{
    /// <summary>
    /// Describes one device found on an adapter. The I2C and SPMI subtypes add the device's bus
    /// address.
    /// </summary>
    public record AttachedDevice
    {
        public string AdapterName { get; init; }
        public string AdapterResource { get; init; }
        public string AdapterResourceName { get; init; }
        public Protocol Protocol { get; init; }
        public string Product { get; init; }
        public string Display { get; init; }
    }

    public record AttachedI2cDevice : AttachedDevice
    {
        public int Address { get; init; }
    }

    public record AttachedSpmiDevice : AttachedDevice
    {
        public int Address { get; init; }
    }
}
