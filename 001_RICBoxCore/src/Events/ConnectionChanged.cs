/*
 * Event message for connection state; the parameterless constructor leaves IsConnected false.
 */
namespace RICBox.Core.Events;


public class ConnectionChanged
{
    public ConnectionChanged()
    {
    }

    public ConnectionChanged(bool isConnected)
    {
        IsConnected = isConnected;
    }

    public bool IsConnected { get; init; }
}
