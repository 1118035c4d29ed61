namespace JaldeVia.UI.WPF.Common.DialogScreens;

/// <summary>
/// The namespace of the library's dialog screens, imported by the program's side bar; the dialogs the program shows are
/// its own screens, shown through ISingletonWindowManager.
/// </summary>
internal static class NamespaceDoc
{
}
