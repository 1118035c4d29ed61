/*
 * Finds the product plugin context for a visual by walking up the visual tree to the first
 * ancestor whose DataContext provides one.
 */
using System.Windows;
using System.Windows.Media;
using RICBox.UI.WPF.Core.Plugins;

namespace RICBox.UI.WPF.Core;

public static class RICBoxVisualTree
{
	public static ProductPluginContext? FindProductPluginContext(this DependencyObject child)
	{
		// get parent item
		DependencyObject parentObject = child;

		do
		{
			// Starts at the parent, so the element's own DataContext is never checked; returns
			// null once the tree root is passed.
			parentObject = VisualTreeHelper.GetParent(parentObject);

			if (parentObject is FrameworkElement element && element.DataContext is IHaveProductContext haveContext)
			{
				return haveContext.Context;
			}
		}while(parentObject != null);

		return null;
	}
}
