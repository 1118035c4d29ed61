/*
 * Communication protocols with display names; each value is a distinct power of two from 1 to 512.
 */
using System.ComponentModel;

namespace RICBox.Core;

public enum Protocol
{
    /// <summary>
    /// No member is zero, so default(Protocol) matches no name.
    /// </summary>
    [Description("Custom")]
    Custom = 1,

    [Description("I2C")]
    I2C = 2,

    [Description("SPI")]
    SPI = 4,

    [Description("OWI")]
    OWI = 8,

    [Description("SSC")]
    SSC = 16,

    [Description("SMBusLike")]
    SMBusLike = 32,

    [Description("RS232")]
    RS232 = 64,

    [Description("RSense")]
    RSense = 128,

    [Description("Raa2pevk")]
    Raa2pevk = 256,

    [Description("SPMI")]
    SPMI = 512,
}
