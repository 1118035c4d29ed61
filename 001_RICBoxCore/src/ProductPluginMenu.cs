/*
 * Flag menus a plugin adds; bits combine, for example File | Help is 5.
 */
namespace RICBox.Core;

using System;

[Flags]
public enum ProductPluginMenu
{
    Default = 0,
    File = 1 << 0,
    Tools = 1 << 1,
    Help = 1 << 2,
}
