// Stand-in for Stylet's conductors: Conductor<T>, Conductor<T>.Collection.OneActive / AllActive and Conductor<T>.StackNavigation.
using System.Collections;
using System.Collections.Specialized;

namespace Stylet;

/// <summary>
/// Stylet's IConductor&lt;T&gt; also declares DeactivateItem, which this stub leaves out, so the
/// conductors here can only activate or close an item through the interface.
/// </summary>
public interface IConductor<in T>
{
    void ActivateItem(T item);

    void CloseItem(T item);
}

/// <summary>
/// Children get this conductor as their Parent and follow its activation.
/// </summary>
public abstract class ConductorBase<T> : Screen, IConductor<T>, IChildDelegate where T : class
{
    public abstract void ActivateItem(T item);

    public abstract void CloseItem(T item);

    void IChildDelegate.CloseItem(object item, bool? dialogResult)
    {
        if (item is T child)
            CloseItem(child);
    }

    protected void EnsureItem(T item)
    {
        if (item is IChild child && !ReferenceEquals(child.Parent, this))
            child.Parent = this;
    }

    protected static async Task<bool> CanCloseItem(T? item)
    {
        return item is not IScreen screen || await screen.CanCloseAsync();
    }
}

/// <summary>
/// A conductor with one active item; the previous item is closed or only deactivated, as the subclass says.
/// </summary>
public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T> where T : class
{
    private T? _activeItem;

    public T ActiveItem
    {
        get => _activeItem!;
        set => ActivateItem(value);
    }

    /// <summary>
    /// Stylet also disposes a closed previous item when DisposeChildren is true; this stub has no
    /// DisposeChildren, so closed items are never disposed.
    /// </summary>
    protected void ChangeActiveItem(T? newItem, bool closePrevious)
    {
        if (_activeItem != null)
        {
            if (closePrevious)
                ScreenExtensions.TryClose(_activeItem);
            else
                ScreenExtensions.TryDeactivate(_activeItem);
        }

        _activeItem = newItem;
        if (newItem != null)
        {
            EnsureItem(newItem);
            if (IsActive)
                ScreenExtensions.TryActivate(newItem);
        }
        NotifyOfPropertyChange(nameof(ActiveItem));
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        ScreenExtensions.TryActivate(_activeItem);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        ScreenExtensions.TryDeactivate(_activeItem);
    }

    protected override void OnClose()
    {
        base.OnClose();
        ScreenExtensions.TryClose(_activeItem);
    }
}

/// <summary>
/// Holds one item at a time: activating another item closes the current one, if it agrees to close.
/// </summary>
public class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
{
    public override async void ActivateItem(T item)
    {
        if (item != null && ReferenceEquals(item, ActiveItem))
        {
            if (IsActive)
                ScreenExtensions.TryActivate(item);
            return;
        }
        if (ActiveItem != null && !await CanCloseItem(ActiveItem))
            return;
        ChangeActiveItem(item, closePrevious: true);
    }

    public override async void CloseItem(T item)
    {
        if (item == null || !ReferenceEquals(item, ActiveItem) || !await CanCloseItem(item))
            return;
        ChangeActiveItem(null, closePrevious: true);
    }

    public override async Task<bool> CanCloseAsync() => await CanCloseItem(ActiveItem);

    /// <summary>
    /// Each item activated is pushed on a stack; going back closes the active item and re-activates the one before it.
    /// </summary>
    public class StackNavigation : ConductorBaseWithActiveItem<T>
    {
        private readonly List<T> _history = [];

        public override void ActivateItem(T item)
        {
            if (item != null && ReferenceEquals(item, ActiveItem))
            {
                if (IsActive)
                    ScreenExtensions.TryActivate(item);
                return;
            }
            if (ActiveItem != null)
                _history.Add(ActiveItem);
            ChangeActiveItem(item, closePrevious: false);
        }

        public void GoBack()
        {
            if (ActiveItem != null)
                CloseItem(ActiveItem);
        }

        public override async void CloseItem(T item)
        {
            if (item == null || !await CanCloseItem(item))
                return;
            if (ReferenceEquals(item, ActiveItem))
            {
                var previous = _history.LastOrDefault();
                if (previous != null)
                    _history.RemoveAt(_history.Count - 1);
                ChangeActiveItem(previous, closePrevious: true);
            }
            else if (_history.Remove(item))
            {
                ScreenExtensions.TryClose(item);
            }
        }

        public override async Task<bool> CanCloseAsync()
        {
            foreach (var item in _history.Append(ActiveItem))
            {
                if (!await CanCloseItem(item))
                    return false;
            }
            return true;
        }

        protected override void OnClose()
        {
            base.OnClose();
            _history.ForEach(ScreenExtensions.TryClose);
            _history.Clear();
        }
    }

    public static class Collection
    {
        /// <summary>
        /// Keeps many items, of which one is active; switching deactivates the previous item without closing it.
        /// </summary>
        public class OneActive : ConductorBaseWithActiveItem<T>
        {
            public OneActive()
            {
                // Only additions are handled here. Stylet closes items removed from Items and
                // chooses a new active item if the active one went, but here removing an item from
                // Items directly leaves it open and still active.
                Items.CollectionChanged += (s, e) => ItemsAdded(e, Items, this);
            }

            public BindableCollection<T> Items { get; } = [];

            public override void ActivateItem(T item)
            {
                if (item != null && ReferenceEquals(item, ActiveItem))
                {
                    if (IsActive)
                        ScreenExtensions.TryActivate(item);
                    return;
                }
                if (item != null && !Items.Contains(item))
                    Items.Add(item);
                ChangeActiveItem(item, closePrevious: false);
            }

            /// <summary>
            /// Closes and removes the item; when it was active, its neighbour becomes active.
            /// </summary>
            public override async void CloseItem(T item)
            {
                if (item == null || !await CanCloseItem(item))
                    return;
                if (ReferenceEquals(item, ActiveItem))
                {
                    var index = Items.IndexOf(item);
                    // Stylet picks this neighbour in a virtual DetermineNextItemToActivate that
                    // subclasses can override; here the choice is fixed: the next item, or the
                    // previous one when the closed item is last.
                    var next = Items.Count > 1 ? Items[index == Items.Count - 1 ? index - 1 : index + 1] : null;
                    ChangeActiveItem(next, closePrevious: true);
                }
                else
                {
                    ScreenExtensions.TryClose(item);
                }
                Items.Remove(item);
            }

            public override async Task<bool> CanCloseAsync()
            {
                foreach (var item in Items.ToList())
                {
                    if (!await CanCloseItem(item))
                        return false;
                }
                return true;
            }

            protected override void OnClose()
            {
                base.OnClose();
                foreach (var item in Items.ToList())
                    ScreenExtensions.TryClose(item);
            }
        }

        /// <summary>
        /// Keeps many items, all active while the conductor is.
        /// </summary>
        public class AllActive : ConductorBase<T>
        {
            public AllActive()
            {
                // Removing an item from Items directly neither closes nor deactivates it here,
                // whereas Stylet closes removed items.
                Items.CollectionChanged += (s, e) =>
                {
                    foreach (var item in ItemsAdded(e, Items, this))
                    {
                        if (IsActive)
                            ScreenExtensions.TryActivate(item);
                    }
                };
            }

            public BindableCollection<T> Items { get; } = [];

            public override void ActivateItem(T item)
            {
                if (item == null)
                    return;
                if (!Items.Contains(item))
                    Items.Add(item);
                else if (IsActive)
                    ScreenExtensions.TryActivate(item);
            }

            public override async void CloseItem(T item)
            {
                if (item == null || !await CanCloseItem(item))
                    return;
                ScreenExtensions.TryClose(item);
                Items.Remove(item);
            }

            public override async Task<bool> CanCloseAsync()
            {
                foreach (var item in Items.ToList())
                {
                    if (!await CanCloseItem(item))
                        return false;
                }
                return true;
            }

            protected override void OnActivate()
            {
                base.OnActivate();
                foreach (var item in Items.ToList())
                    ScreenExtensions.TryActivate(item);
            }

            protected override void OnDeactivate()
            {
                base.OnDeactivate();
                foreach (var item in Items.ToList())
                    ScreenExtensions.TryDeactivate(item);
            }

            protected override void OnClose()
            {
                base.OnClose();
                foreach (var item in Items.ToList())
                    ScreenExtensions.TryClose(item);
            }
        }

        /// <summary>
        /// Sets the conductor as Parent of the items just added (all items after a reset, as AddRange raises) and returns them.
        /// </summary>
        private static List<T> ItemsAdded(NotifyCollectionChangedEventArgs e, IList<T> items, object conductor)
        {
            var added = e.Action == NotifyCollectionChangedAction.Reset ? items.ToList() : e.NewItems?.Cast<T>().ToList() ?? [];
            foreach (var child in added.OfType<IChild>())
                child.Parent = conductor;
            return added;
        }
    }
}

public static class StyletConductorExtensions
{
    /// <summary>
    /// Makes <paramref name="parent"/> the Parent of each item, and activates (or deactivates) them.
    /// </summary>
    public static void SetParentAndSetActive<T>(this IConductor<T> parent, IEnumerable items, bool active)
    {
        foreach (var item in items)
        {
            if (item is IChild child)
                child.Parent = parent;
            if (active)
                ScreenExtensions.TryActivate(item);
            else
                ScreenExtensions.TryDeactivate(item);
        }
    }
}
