/*
 * Interface, SPI mode, SPI bit order and SafeSPIMode choices, each with a display name.
 */
using System;
using System.ComponentModel;

namespace RICBox.Core;

/// <summary>
/// Bits can be combined; for example, LS_UART_1W | HS_SPI is 0x11.
/// </summary>
[Flags]
public enum Raa2pevkInterface
{
    [Description("None")]
    NONE = 0,

    [Description("Low speed UART on 1 wire")]
    LS_UART_1W = 0x01,

    [Description("High speed UART on 1 wire")]
    HS_UART_1W = 0x04,

    [Description("High speed UART on 2 wires")]
    HS_UART_2W = 0x08,

    [Description("High speed SPI")]
    HS_SPI = 0x10,

    [Description("Low speed I2C")]
    LS_I2C = 0x20
}


/// <summary>
/// SPI modes are numbered 0 to 3 in declaration order.
/// </summary>
public enum SpiMode
{
    [Description("Mode 0")]
    Mode0 = 0,
    [Description("Mode 1")]
    Mode1,
    [Description("Mode 2")]
    Mode2,
    [Description("Mode 3")]
    Mode3
}

/// <summary>
/// MsbFirst is 0, so it is the default.
/// </summary>
public enum SpiBitOrder
{
    [Description("MSB First")]
    MsbFirst = 0,
    [Description("LSB First")]
    LsbFirst
}

/// <summary>
/// DEFAULT is zero; the other members are single-bit values.
/// </summary>
public enum SafeSPIMode
{
    [Description("Default")]
    DEFAULT = 0,
    [Description("Clock inverted")]
    CLK_INVERED = 0x01,
    [Description("Clock delay")]
    CLK_DELAY = 0x02,
    [Description("MSB First")]
    MSB_FIRST = 0x08
}
