/*
 * RICBoxMenuItem.Execute runs its Command according to its kind. An ICommand gets CommandParameter
 * and runs only when CanExecute is true. Action and Func<Task> run without an argument, while
 * Action<T> and Func<T, Task> get the parameter converted to T. No command does nothing, and any
 * other delegate shape throws InvalidOperationException.
 */
using System.Windows.Input;
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

public class RICBoxMenuItemTests
{
    [Theory]
    [InlineData(true, 1)]
    [InlineData(false, 0)]
    public void ACommandRunsOnlyWhenItCanExecute(bool canExecute, int expectedRuns)
    {
        var command = new Command(canExecute);

        new RICBoxMenuItem { Command = command, CommandParameter = "p" }.Execute();

        // Each recorded parameter is one run, so the count is the number of runs.
        Assert.Equal(expectedRuns, command.Parameters.Count);
        Assert.All(command.Parameters, p => Assert.Equal("p", p));
    }

    [Fact]
    public void DelegatesRunWithTheParameterConverted()
    {
        var calls = new List<object>();

        new RICBoxMenuItem { Command = new Action(() => calls.Add("action")) }.Execute();
        new RICBoxMenuItem { Command = new Action<int>(i => calls.Add(i)), CommandParameter = "5" }.Execute();
        new RICBoxMenuItem { Command = new Func<Task>(() => { calls.Add("func"); return Task.CompletedTask; }) }.Execute();
        new RICBoxMenuItem { Command = new Func<double, Task>(d => { calls.Add(d); return Task.CompletedTask; }), CommandParameter = 2 }.Execute();
        new RICBoxMenuItem().Execute();

        // The expected list holds an int 5 and a double 2.0, so the string "5" and the int 2 must
        // be converted to each delegate's parameter type rather than passed as they are.
        Assert.Equal(["action", 5, "func", 2.0], calls);
    }

    [Fact]
    public void OtherDelegatesAreRefused()
    {
        Assert.Throws<InvalidOperationException>(() => new RICBoxMenuItem { Command = new Action<int, int>((_, _) => { }) }.Execute());
        Assert.Throws<InvalidOperationException>(() => new RICBoxMenuItem { Command = new Func<int, int, Task>((_, _) => Task.CompletedTask) }.Execute());
        // Predicate<int> has the same single parameter as Action<int> but returns bool, so the
        // return type counts as well.
        Assert.Throws<InvalidOperationException>(() => new RICBoxMenuItem { Command = new Predicate<int>(_ => true) }.Execute());
    }

    class Command(bool canExecute) : ICommand
    {
        public List<object?> Parameters { get; } = new();
        public event EventHandler? CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object? parameter) => canExecute;
        public void Execute(object? parameter) => Parameters.Add(parameter);
    }
}
