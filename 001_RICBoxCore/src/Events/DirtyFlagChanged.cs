/*
 * Event message carrying one dirty flag, set only at initialization.
 */
namespace RICBox.Core.Events;


public class DirtyFlagChanged
{
    public bool IsDirty { get; init; }
}
