using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using JaldeVia.Core.Events;

namespace JaldeVia.Core;

/// <summary>
/// Base for objects that raise <see cref="INotifyPropertyChanged.PropertyChanged"/>.
/// </summary>
public abstract class NotifiableObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Returns false and raises nothing when the value is equal.
    /// </summary>
    protected bool Set<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged<T>(Expression<Func<T>> expression) => RaisePropertyChanged(expression.GetPropertyName());

    protected virtual void RaisePropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
