/*
 * Keeps the bindings of a chosen set of dependency properties on one element so that they are
 * cleared when the element unloads and put back when it loads again. The element is held through a
 * weak reference and its Initialized, Loaded and Unloaded events are wired through
 * WeakEventManager. Initialized captures each listed property's current binding into the
 * dictionary, Unloaded clears every listed property, and Loaded reapplies what was captured.
 * Bindings are captured only in the Initialized handler, so the cache has nothing to restore
 * unless that event reaches it.
 */
using System.Windows;
using System.Windows.Data;

namespace RICBox.UI.WPF.Core;

public class BindingCache
{
	private readonly WeakReference<FrameworkElement> _elementReference;
	/// <summary>
	/// Keyed by the same WeakReference instances held in _properties; a null or missing entry means
	/// nothing is restored for that property.
	/// </summary>
	private readonly Dictionary<WeakReference<DependencyProperty>, BindingBase?> _bindingCache = [];
	private readonly List<WeakReference<DependencyProperty>> _properties = [];

	public BindingCache(FrameworkElement element)
	{
		_elementReference = new WeakReference<FrameworkElement>(element);
		WeakEventManager<FrameworkElement, EventArgs>.AddHandler(element, "Initialized", Element_Initialized);
		WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(element, "Loaded", Element_Loaded);
		WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(element, "Unloaded", Element_Unloaded);
	}

	/// <summary>
	/// Only this constructor fills _properties; with the other one every handler loops over an
	/// empty list and does nothing.
	/// </summary>
	public BindingCache(FrameworkElement element, IEnumerable<DependencyProperty> properties) : this(element)
	{
		_properties.AddRange(properties.Select(p => new WeakReference<DependencyProperty>(p)));
	}

	private void Element_Initialized(object? sender, EventArgs e)
	{
		foreach (var weakProperty in _properties)
		{
			if (weakProperty.TryGetTarget(out var property) && _elementReference.TryGetTarget(out var element))
			{
				var binding = BindingOperations.GetBindingBase(element, property);
				if (binding != null)
				{
					// Stored before Unloaded clears the binding, because ClearBinding leaves the
					// element with no binding to read back later.
					_bindingCache[weakProperty] = binding;
					BindingOperations.SetBinding(element, property, binding);
				}
			}
		}
	}

	private void Element_Loaded(object sender, RoutedEventArgs e)
	{
		foreach (var (weakProperty, binding) in _bindingCache)
		{
			if (binding != null && weakProperty.TryGetTarget(out var property) && _elementReference.TryGetTarget(out var element))
			{
				BindingOperations.SetBinding(element, property, binding);
			}
		}
		
	}

	private void Element_Unloaded(object sender, RoutedEventArgs e)
	{
		foreach (var weakProperty in _properties)
		{
			if (weakProperty.TryGetTarget(out var property) && _elementReference.TryGetTarget(out var element))
			{
				// The cached entry is kept, so a later Loaded sets this same binding again.
				BindingOperations.ClearBinding(element, property);
			}
		}
	}
}
