namespace RICBox.Core;

/// <summary>
/// Offset size settings; changes made at run time only take effect once the config is reloaded.
/// </summary>
public interface IProtocolSettings
{
    /// <summary>
    /// Allow firmware to automatically determine the offset size. Typically used when the protocol supports both 1 and 2 byte transfers such as I2C. This can be configured during run-time to instruct a one-time detection of offset size. Please not that if this prop changed during run-time, the config will have to be re-loaded for this to take effect.
    /// </summary>
    bool AllowAutoDetect { get; set; }

    /// <summary>
    /// The offset size. Typically used when the protocol supports both 1 and 2 byte transfers such as I2C.
    /// </summary>
    int OffsetSize { get; set; }
}
