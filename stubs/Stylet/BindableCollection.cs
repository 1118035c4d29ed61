// Stand-in for Stylet's BindableCollection<T>: an observable collection changed on the UI thread, with range operations.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Stylet;

/// <summary>
/// Unlike Stylet's class, this stub has no Refresh method; every change still runs synchronously on
/// the UI thread through Execute, and the range methods raise a single Reset.
/// </summary>
public class BindableCollection<T> : ObservableCollection<T>
{
    public BindableCollection()
    {
    }

    public BindableCollection(IEnumerable<T> items) : base(items)
    {
    }

    /// <summary>
    /// Adds all items and raises one reset notification.
    /// </summary>
    public virtual void AddRange(IEnumerable<T> items)
    {
        Execute.OnUIThreadSync(() =>
        {
            CheckReentrancy();
            foreach (var item in items.ToList())
                Items.Add(item);
            RaiseReset();
        });
    }

    public virtual void RemoveRange(IEnumerable<T> items)
    {
        Execute.OnUIThreadSync(() =>
        {
            CheckReentrancy();
            foreach (var item in items.ToList())
                Items.Remove(item);
            RaiseReset();
        });
    }

    private void RaiseReset()
    {
        OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    protected override void InsertItem(int index, T item) => Execute.OnUIThreadSync(() => base.InsertItem(index, item));

    protected override void RemoveItem(int index) => Execute.OnUIThreadSync(() => base.RemoveItem(index));

    protected override void SetItem(int index, T item) => Execute.OnUIThreadSync(() => base.SetItem(index, item));

    protected override void MoveItem(int oldIndex, int newIndex) => Execute.OnUIThreadSync(() => base.MoveItem(oldIndex, newIndex));

    protected override void ClearItems() => Execute.OnUIThreadSync(() => base.ClearItems());
}
