namespace RICBox.Core;

using RICBox.Core.Events;
using JaldeVia.Core;
using System;
using System.Numerics;

/// <summary>
/// Lets the driver drive UI elements and query their state.
/// </summary>
public interface IUiMediator
{
    /// <summary>
    /// Occurs when the driver wants the UI to do something for it, such as disabling a given UI element, showing/hiding a button/menu, etc.
    /// </summary>
    /// <remarks>Notice: "Callback" is an invalid parameter and will be ignored by the UI implementation. Please use <see cref="GetState(string)"/> instead.</remarks>
    event EventHandler<UiRequestEventArgs>? Request;

    /// <summary>
    /// Get the current state of one of the high-level UI items, e.g. something being visible or enabled.
    /// </summary>
    /// <param name="name">Name of UI element</param>
    /// <returns>See <see cref="UiState"/></returns>
    UiState GetState(string name);

    /// <summary>
    /// Invoke specific UI functionality of the UI elements exposed in <see cref="Request"/>.
    /// </summary>
    /// <remarks>Only trigger-able named values can be called with this method. See plugin manifest documentation.</remarks>
    void InvokeFunction(string name);
}
