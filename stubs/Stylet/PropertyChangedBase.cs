// Stand-in for Stylet's PropertyChangedBase: change notification for view models.
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Stylet;

public abstract class PropertyChangedBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Sets the field and raises PropertyChanged when the value differs; returns whether it changed.
    /// </summary>
    protected virtual bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;
        field = value;
        NotifyOfPropertyChange(propertyName);
        return true;
    }

    public void NotifyOfPropertyChange([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
    {
        var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
        NotifyOfPropertyChange(((MemberExpression)body).Member.Name);
    }
}
