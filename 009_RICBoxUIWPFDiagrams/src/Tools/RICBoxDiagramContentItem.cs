/*
 * Abstract base that gives DevExpress diagram content items a serialized ElementName and change
 * notification. When attached to a DiagramControlEx, the item registers itself if its
 * device-qualified name is non-blank; on detach it is always passed to
 * UnregisterControllableElement. All setters go through Set, which raises PropertyChanging and
 * PropertyChanged through two event manager fields only on a real change.
 */
using System.ComponentModel;
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Diagram;
using JaldeVia.Core.Events;

namespace RICBox.UI.WPF.Diagrams.Tools;

public abstract class RICBoxDiagramContentItem : DiagramContentItem, INotifyPropertyChanged, INotifyPropertyChanging, IControllableElement
{
    /// <summary>
    /// Re-reads EventAgg.Current on every access, so it returns whichever aggregator is current at
    /// that moment.
    /// </summary>
    public static IEventAgg EventAggregator => EventAgg.Current;

    #region Properties
    #region ElementName

    private string _elementName;

    [XtraSerializableProperty]
    public string ElementName
    {
        get => _elementName;
        set => Set(ref _elementName, value);
    }

    #endregion ElementName
    #endregion Properties

    protected override void OnAttached(DiagramControl diagram)
    {
        base.OnAttached(diagram);
        // GetElementName prefixes the data context's DeviceId, so "gauge" on device "D1" registers
        // as "D1.gauge"; a null or whitespace ElementName stays blank, and nothing is registered.
        if (diagram is DiagramControlEx diagram1 && !string.IsNullOrWhiteSpace(Helpers.GetElementName(diagram, this)))
            diagram1.RegisterControllableElement(this);
    }

    /// <summary>
    /// No name test: the element is unregistered under the name it was registered with, even if
    /// ElementName changed or was cleared while attached.
    /// </summary>
    protected override void OnDetached(DiagramControl diagram)
    {
        base.OnDetached(diagram);
        // There is no name check, so an item that was never registered is passed to
        // UnregisterControllableElement as well.
        if (diagram is DiagramControlEx diagram1)
            diagram1.UnregisterControllableElement(this);
    }

    #region INotifyPropertyChanged/Changing

    public event PropertyChangedEventHandler PropertyChanged
    {
        add => _propertyChangedEventManager.AddEventHandler(value);
        remove => _propertyChangedEventManager.RemoveEventHandler(value);
    }

    public event PropertyChangingEventHandler PropertyChanging
    {
        add => _propertyChangingEventManager.AddEventHandler(value);
        remove => _propertyChangingEventManager.RemoveEventHandler(value);
    }

    protected virtual void RaisePropertyChanging<T>(System.Linq.Expressions.Expression<Func<T>> expression)
    {
        // Passes the string GetPropertyName extracts from the expression to the string overload.
        RaisePropertyChanging(expression.GetPropertyName());
    }

    /// <summary>
    /// With no argument, CallerMemberName supplies the caller's name, e.g. "ElementName" when
    /// called from that setter.
    /// </summary>
    protected virtual void RaisePropertyChanging(
        [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        OnPropertyChanging(propertyName);
    }

    protected virtual void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> expression)
    {
        RaisePropertyChanged(expression.GetPropertyName());
    }

    protected virtual void RaisePropertyChanged(
        [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises nothing and returns false when EqualityComparer&lt;T&gt;.Default finds the values
    /// equal; otherwise the sequence is PropertyChanging, onChanging, assignment, PropertyChanged,
    /// onChanged, so onChanging still observes the old value.
    /// </summary>
    protected bool Set<T>(ref T field, in T value, in Action onChanging = null, in Action onChanged = null,
        [System.Runtime.CompilerServices.CallerMemberName]
        in string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        OnPropertyChanging(propertyName);
        onChanging?.Invoke();
        field = value;
        OnPropertyChanged(propertyName);
        onChanged?.Invoke();
        return true;
    }

    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        _propertyChangedEventManager.RaiseEvent(this, new PropertyChangedEventArgs(propertyName), nameof(PropertyChanged));
    }

    private void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        _propertyChangingEventManager.RaiseEvent(this, new PropertyChangingEventArgs(propertyName), nameof(PropertyChanging));
    }

    private readonly WeakEventManager _propertyChangedEventManager = new();
    private readonly WeakEventManager _propertyChangingEventManager = new();

    #endregion INotifyPropertyChanged/Changing
}
