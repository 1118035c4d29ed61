namespace RICBox.Core;

/// <summary>
/// Event args for UI requests.
/// </summary>
public class UiRequestEventArgs : EventArgs
{
    /// <summary>
    /// The kind of UI request being made.
    /// </summary>
    public UiMediator.RequestKind Kind { get; }
    /// <summary>
    /// The name associated with the UI request, which is used to identify the UI target.
    /// </summary>
    public string Name { get; }
    /// <summary>
    /// The value associated with the UI request, which is the new UI state.
    /// </summary>
    public string Value { get; }
    /// <summary>
    /// The ID of the device associated with this request, if any.
    /// </summary>
    public string? DeviceId { get; }

    /// <summary>
    /// Constructor for UiRequestEventArgs.
    /// </summary>
    /// <param name="kind">Request Kind</param>
    /// <param name="name">Name of the target</param>
    /// <param name="value">New state</param>
    /// <param name="deviceId">DeviceID if this request applies to a device</param>
    public UiRequestEventArgs(UiMediator.RequestKind kind, string name, string value, string? deviceId = null)
    {
        // Values are stored as given, with no checks on name or value. None of the four can change
        // afterwards, since the properties have no setters.
        Kind = kind;
        Name = name;
        Value = value;
        DeviceId = deviceId;
    }
}
