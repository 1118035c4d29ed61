/*
 * Status text event; the two-argument constructor defaults IsEphemeral to true, but the
 * parameterless one leaves it false.
 */
namespace RICBox.Core.Events;


public class GlobalStatus
{
    public string? Message { get; init; }
    public bool IsEphemeral { get; init; }

    public GlobalStatus(string message, bool isEphemeral = true)
    {
        Message = message;
        IsEphemeral = isEphemeral;
    }

    public GlobalStatus() { }
}
