/*
 * Six action kinds: dialog, function, and absolute or relative save or open.
 */
namespace RICBox.UI.WPF.Diagrams.Tools;

public enum ButtonAction
{
    Dialog,
    Function,
    SaveAbsolute,
    SaveRelative,
    OpenAbsolute,
    OpenRelative
}
