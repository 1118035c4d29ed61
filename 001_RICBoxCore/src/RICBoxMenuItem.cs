/*
 * A bindable menu node holding header, icon, command and child items, where Execute picks how to
 * run the command from its runtime type. An ICommand runs only if CanExecute allows it, while
 * System.Action and System.Func delegates are called through reflection with no argument or one
 * converted argument. A returned Task is awaited in the background, so Execute returns before it
 * finishes.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using JaldeVia.Core;

namespace RICBox.Core;

/// <summary>
/// A menu item that appears on a RICBox window.
/// </summary>
public class RICBoxMenuItem : NotifiableObject
{
    public RICBoxMenuItem()
    {
        // Header starts as this object's ToString() text until a caller replaces it.
        Header = ToString();
        Items = new ObservableCollection<RICBoxMenuItem>();
    }

    /// <summary>
    /// Calls the command delegate and passes the CommandParameter.
    /// </summary>
    public void Execute()
    {
        if (Command is null)
        {
            return;
        }

        // An ICommand whose CanExecute is false is skipped and never falls through to the
        // reflection path.
        if (Command is ICommand iCommand)
        {
            if (iCommand.CanExecute(CommandParameter))
            {
                iCommand.Execute(CommandParameter);
            }

            return;
        }

        var actionType = Command.GetType();
        // Method and Target are read by name, so any delegate type fits; a static method yields a
        // null target.
        var methodInfo = (MethodInfo)actionType.GetProperty("Method").GetValue(Command);
        var actionTarget = actionType.GetProperty("Target").GetValue(Command);
        var parameters = methodInfo.GetParameters();

        // The branch is chosen by type-name prefix, so generic forms such as System.Action`1 or
        // System.Func`2 match too.
        if (actionType.FullName.StartsWith("System.Action"))
        {
            if (parameters.Length == 0)
            {
                methodInfo.Invoke(actionTarget, Array.Empty<object>());
            }
            else if (parameters.Length == 1)
            {
                // The parameter is converted to the method's parameter type, e.g. the string "5"
                // becomes 5 for an Action<int>.
                methodInfo.Invoke(actionTarget, new object[] { Convert.ChangeType(CommandParameter, parameters[0].ParameterType) });
            }
            else
            {
                throw new InvalidOperationException("The action can only have zero or one parameter.");
            }
        }
        else if (actionType.FullName.StartsWith("System.Func"))
        {
            if (parameters.Length == 0)
            {
                // A Func whose result is not a Task has its return value discarded.
                if (methodInfo.Invoke(actionTarget, Array.Empty<object>()) is Task task)
                {
                    AwaitTask(task);
                }
            }
            else if (parameters.Length == 1)
            {
                if (methodInfo.Invoke(actionTarget, new object[] { Convert.ChangeType(CommandParameter, parameters[0].ParameterType) }) is Task task)
                {
                    AwaitTask(task);
                }
            }
            else
            {
                throw new InvalidOperationException("The func can only have zero or one parameter.");
            }
        }
        else
        {
            throw new InvalidOperationException("Command must be an ICommand, an Action with zero or one parameter, or a Func<Task>");
        }
    }

    /// <summary>
    /// Being async void, this lets the task finish without blocking Execute, and an exception from
    /// the task is not returned to Execute's caller.
    /// </summary>
    internal static async void AwaitTask(Task t)
    {
        await t;
    }

    /// <summary>
    /// A collection of sub-menu items.
    /// </summary>
    public IList<RICBoxMenuItem> Items { get; init; }

    private object? _header;
    /// <summary>
    /// The menu display text.
    /// </summary>
    public object? Header { get => _header; set => Set(ref _header, value); }

    private object? _icon;
    /// <summary>
    /// The icon to display in the menu.
    /// </summary>
    public object? Icon { get => _icon; set => Set(ref _icon, value); }

    private object? _command;
    /// <summary>
    /// An action called when the menu is invoked. If not provided, the submenu dropdown will be shown on hover.
    /// </summary>
    public object? Command { get => _command; set => Set(ref _command, value); }

    private object? _commandParameter;
    public object? CommandParameter { get => _commandParameter; set => Set(ref _commandParameter, value); }
}
