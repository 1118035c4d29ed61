/*
 * Raa2pevk flavours with display names; Default is zero.
 */
using System.ComponentModel;

namespace RICBox.Core;

public enum Raa2pevkFlavour
{
    [Description("Default")]
    Default = 0,

    [Description("Raa2s47xx")]
    Raa2s47xx = 0x01,
}
