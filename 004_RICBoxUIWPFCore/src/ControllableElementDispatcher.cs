/*
 * Applies show, hide, enable, disable, text and tooltip requests to WPF elements, including
 * DevExpress diagram items. Dispatch maps one RequestKind to a protected virtual method, while
 * Mutate applies each non-null field of a UiState in the order visibility, enabled, text, tooltip.
 * A DiagramItem with at least one incoming or outgoing connector takes a separate path that also
 * updates its connectors. The visibility path re-evaluates every related connector, and the
 * connector set for each root item is cached for the lifetime of the dispatcher.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using RICBox.Core;
using static RICBox.Core.UiMediator;
using System.Windows;
using System.Windows.Controls;

namespace RICBox.UI.WPF.Core;

public class ControllableElementDispatcher
{
	public void Dispatch(FrameworkElement item, RequestKind kind, string? value)
	{
		// Any other kind becomes a no-op; value is only read for Text and Tooltip.
		Action action = kind switch
		{
			RequestKind.Hide => () => HideElement(item),
			RequestKind.Show => () => ShowElement(item),
			RequestKind.Disable => () => DisableElement(item),
			RequestKind.Enable => () => EnableElement(item),
			RequestKind.Text => () => SetElementText(item, value),
			RequestKind.Tooltip => () => SetElementToolTip(item, value),
			_ => () => { }
		};

		action();
	}

	/// <summary>
	/// Applies a previously built UiState to the element.
	/// Only fields present in the state are applied;
	/// absent fields leave that property unchanged.
	/// </summary>
	public void Mutate(FrameworkElement item, UiState state)
	{
		ArgumentNullException.ThrowIfNull(item);
		ArgumentNullException.ThrowIfNull(state);

		if (state.IsVisible is { } visible)
		{
			if (visible)
				ShowElement(item);
			else
				HideElement(item);
		}

		if (state.IsEnabled is { } enabled)
		{
			if (enabled)
				EnableElement(item);
			else
				DisableElement(item);
		}

		if (state.Text is not null)
			SetElementText(item, state.Text);

		if (state.ToolTip is not null)
			SetElementToolTip(item, state.ToolTip);
	}

	protected virtual void HideElement(FrameworkElement item)
	{
		// Items without connectors, and non-diagram elements, fall through to a plain Visibility
		// change; Hidden keeps the element's layout space.
		if (item is DiagramItem rootItem 
			&& (rootItem.IncomingConnectors.Any() || rootItem.OutgoingConnectors.Any()))
		{
			ChangeConnectorVisibility(rootItem, Visibility.Hidden);
		}
		else
		{
			item.Visibility = Visibility.Hidden;
		}
	}

	protected virtual void ShowElement(FrameworkElement item)
	{
		if (item is DiagramItem rootItem
			&& (rootItem.IncomingConnectors.Any() || rootItem.OutgoingConnectors.Any()))
		{
			ChangeConnectorVisibility(rootItem, Visibility.Visible);
		}
		else
		{
			item.Visibility = Visibility.Visible;
		}
	}

	protected virtual void DisableElement(FrameworkElement item)
	{
		if (item is DiagramItem rootItem
			&& (rootItem.IncomingConnectors.Any() || rootItem.OutgoingConnectors.Any()))
		{
			ChangeConnectorEnabledState(rootItem, isEnabled: false);
		}
		else
		{
			item.IsEnabled = false;
		}
	}

	protected virtual void EnableElement(FrameworkElement item)
	{
		if (item is DiagramItem rootItem
			&& (rootItem.IncomingConnectors.Any() || rootItem.OutgoingConnectors.Any()))
		{
			ChangeConnectorEnabledState(rootItem, isEnabled: true);
		}
		else
		{
			item.IsEnabled = true;

		}
	}

	protected virtual void SetElementText(FrameworkElement item, string? text)
	{
		// Elements of any other type are left unchanged.
		switch (item)
		{
			case TextBlock block:
				block.Text = text;
				break;
			case TextBox box:
				box.Text = text;
				break;
			case DiagramShape shape:
				shape.Content = text;
				break;
			case DiagramConnector connector:
				connector.Content = text;
				break;
		}
	}

	protected virtual void SetElementToolTip(FrameworkElement item, string? tooltip)
	{
		item.ToolTip = tooltip;
	}

	/// <summary>
	/// Filled on the first visibility change of a root item and reused afterwards, so connectors
	/// attached later are not in that item's set.
	/// </summary>
	private Dictionary<DiagramItem, HashSet<DiagramConnector>> _diagramItemConnectorsCache = [];

	private void ChangeConnectorVisibility(DiagramItem rootItem, Visibility visibility)
	{
		// Walks the ParentItem chain up to, but not including, the DiagramRoot and stops at the
		// first DiagramContainer that is not Visible; parents that are not containers never count
		// as hidden.
		bool AnyParentContainsHiddenItems(DiagramItem item)
		{
			var hasHiddenParentItem = false;
			var parentItem = item.ParentItem;
			while(parentItem != null && parentItem is not DiagramRoot)
			{
				hasHiddenParentItem = parentItem is DiagramContainer container && container.Visibility != Visibility.Visible;

				if (hasHiddenParentItem)
				{
					break;
				}

				parentItem = parentItem.ParentItem;
			}

			return hasHiddenParentItem;
		}

		// Breadth-first walk over container Items that collects the root and every nested item,
		// then returns all their incoming connectors followed by all outgoing ones. A connector
		// between two nested items is returned twice; UnionWith drops the duplicate.
		IEnumerable<DiagramConnector> GetDescendantConnectors(DiagramItem root)
		{
			// Hashset of all nested diagramitems 
			var items = new HashSet<DiagramItem>();
			var itemsToExamine = new Queue<DiagramItem>();
			itemsToExamine.Enqueue(root);

			while (itemsToExamine.Count != 0)
			{
				var itemToExamine = itemsToExamine.Dequeue();
				if (itemToExamine is DiagramContainer container)
				{
					foreach (var item in container.Items)
					{
						itemsToExamine.Enqueue(item);
					}
				}
				items.Add(itemToExamine);
			}

			return items.SelectMany(n => n.IncomingConnectors).OfType<DiagramConnector>().Concat(items.SelectMany(n => n.OutgoingConnectors).OfType<DiagramConnector>());
		}

		// If item already has the requested visibility, dont do anything
		if(rootItem.Visibility == visibility)
		{
			return;
		}

		// Set before the loop so the checks below see the new state; hiding item A makes every
		// connector touching A fail the Hidden test.
		rootItem.Visibility = visibility;

		// Build list of valid connectors and invalid connectors
		var visibleConnectors = new HashSet<DiagramConnector>();
		var erroredConnectors = new HashSet<DiagramConnector>();
		
		
		if(!_diagramItemConnectorsCache.TryGetValue(rootItem, out var allRelatedConnectors))
		{
			allRelatedConnectors = new HashSet<DiagramConnector>(rootItem.IncomingConnectors.Concat(rootItem.OutgoingConnectors).OfType<DiagramConnector>());
			if (rootItem is DiagramContainer diagramContainer)
			{
				allRelatedConnectors.UnionWith(GetDescendantConnectors(diagramContainer));
			}
		}
		

		foreach (var connector in allRelatedConnectors)
		{
			// A connector stays visible only if both ends are DiagramItems, neither is Hidden, and
			// no enclosing container is non-Visible. For example, showing A again while the other
			// end B sits in a hidden container still leaves the A–B connector Hidden.
			if (connector.BeginItem is not DiagramItem beginItem || beginItem.Visibility == Visibility.Hidden ||
				connector.EndItem is not DiagramItem endItem || endItem.Visibility == Visibility.Hidden ||
				AnyParentContainsHiddenItems(beginItem) || AnyParentContainsHiddenItems(endItem))
			{
				erroredConnectors.Add(connector);
				continue;
			}

			visibleConnectors.Add(connector);
		}


		if (!_diagramItemConnectorsCache.ContainsKey(rootItem))
		{
			_diagramItemConnectorsCache[rootItem] = allRelatedConnectors;
		}

		foreach (var connector in visibleConnectors)
		{
			connector.Visibility = Visibility.Visible;
		}

		foreach (var connector in erroredConnectors)
		{
			connector.Visibility = Visibility.Hidden;
		}
	}

	/// <summary>
	/// The connectors themselves stay enabled; they are only dimmed to opacity 0.4 and restored to
	/// 1.0, and only the item's own IsEnabled changes.
	/// </summary>
	private void ChangeConnectorEnabledState(DiagramItem diagramItem, bool isEnabled)
	{
		diagramItem.IsEnabled = isEnabled;

		foreach (DiagramConnector connector in diagramItem.IncomingConnectors.Concat(diagramItem.OutgoingConnectors))
		{
			if (isEnabled)
			{
				connector.Opacity = 1.0;
			}else
			{
				connector.Opacity = 0.4;
			}
		}
	}
}
