namespace RICBox.UI.WPF.Core.BlockDiagrams;

/// <summary>
/// The namespace 002's side bar imports; the block diagram screens themselves are in RICBox.UI.WPF.Diagrams.
/// </summary>
internal static class NamespaceDoc
{
}
