// Stand-in for Stylet's s:Action markup extension: binds a command or an event to a method of View.ActionTarget,
// guarded by a Can<Method> property when there is one.
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Stylet;

public class ActionExtension : MarkupExtension
{
    public ActionExtension()
    {
    }

    public ActionExtension(string method)
    {
        Method = method;
    }

    [ConstructorArgument("method")]
    public string Method { get; set; } = "";

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        var target = (IProvideValueTarget?)serviceProvider.GetService(typeof(IProvideValueTarget));
        // Inside a template the target is not known yet; WPF asks again for each instance.
        if (target?.TargetObject is not DependencyObject element)
            return this;

        return target.TargetProperty switch
        {
            DependencyProperty dp when typeof(ICommand).IsAssignableFrom(dp.PropertyType) => new CommandAction(element, Method),
            PropertyInfo p when typeof(ICommand).IsAssignableFrom(p.PropertyType) => new CommandAction(element, Method),
            EventInfo ev => new EventAction(element, Method).CreateDelegate(ev.EventHandlerType!),
            // An attached event is set through its static AddXxxHandler(element, handler).
            MethodInfo m => new EventAction(element, Method).CreateDelegate(m.GetParameters()[1].ParameterType),
            _ => throw new ArgumentException($"s:Action {Method} must be set on an ICommand property or an event"),
        };
    }

    internal static MethodInfo FindMethod(object target, string name)
    {
        return target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                   .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 2)
               ?? throw new InvalidOperationException($"{target.GetType().Name} has no method {name}");
    }

    internal static void Invoke(MethodInfo method, object target, object?[] args)
    {
        var result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        if (result is Task task)
            Await(task);
    }

    // Faults of an async action surface on the dispatcher like those of a plain one.
    private static async void Await(Task task) => await task;
}

internal sealed class CommandAction : ICommand
{
    private readonly DependencyObject _subject;
    private readonly string _methodName;
    private INotifyPropertyChanged? _watchedTarget;

    public CommandAction(DependencyObject subject, string methodName)
    {
        _subject = subject;
        _methodName = methodName;
        // The action target is inherited only once the element is in the tree: ask again then.
        if (subject is FrameworkElement element)
            element.Loaded += (s, e) => CommandManager.InvalidateRequerySuggested();
    }

    public event EventHandler? CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    private string GuardName => "Can" + _methodName;

    public bool CanExecute(object? parameter)
    {
        var target = View.GetActionTarget(_subject);
        if (target is null)
            return false;
        if (!ReferenceEquals(target, _watchedTarget) && target is INotifyPropertyChanged notifying)
        {
            if (_watchedTarget != null)
                _watchedTarget.PropertyChanged -= TargetPropertyChanged;
            _watchedTarget = notifying;
            notifying.PropertyChanged += TargetPropertyChanged;
        }
        var guard = target.GetType().GetProperty(GuardName, BindingFlags.Public | BindingFlags.Instance);
        return guard?.GetValue(target) is not false;
    }

    private void TargetPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == GuardName || string.IsNullOrEmpty(e.PropertyName))
            CommandManager.InvalidateRequerySuggested();
    }

    /// <summary>
    /// A method with one parameter gets the command parameter.
    /// </summary>
    public void Execute(object? parameter)
    {
        var target = View.GetActionTarget(_subject) ?? throw new InvalidOperationException($"No action target for {_methodName}");
        var method = ActionExtension.FindMethod(target, _methodName);
        ActionExtension.Invoke(method, target, method.GetParameters().Length == 0 ? [] : [parameter]);
    }
}

internal sealed class EventAction
{
    private readonly DependencyObject _subject;
    private readonly string _methodName;

    public EventAction(DependencyObject subject, string methodName)
    {
        _subject = subject;
        _methodName = methodName;
    }

    public Delegate CreateDelegate(Type handlerType)
    {
        return Delegate.CreateDelegate(handlerType, this, typeof(EventAction).GetMethod(nameof(Invoke))!);
    }

    /// <summary>
    /// The method may take nothing, the event args, or the sender and the event args.
    /// </summary>
    public void Invoke(object sender, EventArgs e)
    {
        var target = View.GetActionTarget(_subject) ?? throw new InvalidOperationException($"No action target for {_methodName}");
        var method = ActionExtension.FindMethod(target, _methodName);
        object?[] args = method.GetParameters().Length switch { 0 => [], 1 => [e], _ => [sender, e] };
        ActionExtension.Invoke(method, target, args);
    }
}
