/*
 * Flag screens a plugin offers; Custom uses bit 31, so its int value is negative.
 */
namespace RICBox.Core;

using System;

[Flags]
public enum ProductPluginScreen
{
    Default = 0,
    ControlPanel = 1 << 0,
    Wizard = 1 << 1,
    ConfigurationView = 1 << 2,
    RegisterView = 1 << 3,
    BlockDiagram = 1 << 4,
    PowerEstimate = 1 << 5,
    Custom = 1 << 31 // 0x80000000
}
