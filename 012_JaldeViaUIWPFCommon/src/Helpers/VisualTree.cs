using System.Windows;
using System.Windows.Media;

namespace JaldeVia.UI.WPF.Common.Helpers;

public static class VisualTree
{
    /// <summary>
    /// Depth-first search below <paramref name="parent"/> for an element of type <typeparamref name="T"/> with the given
    /// name (any name when it is empty); null when there is none.
    /// </summary>
    public static T? FindChild<T>(DependencyObject? parent, string? childName) where T : DependencyObject
    {
        if (parent == null)
            return null;

        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T match && (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
                return match;

            var found = FindChild<T>(child, childName);
            if (found != null)
                return found;
        }
        return null;
    }
}
