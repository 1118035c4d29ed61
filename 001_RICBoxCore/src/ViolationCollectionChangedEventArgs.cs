/*
 * Event data carrying the violations added and the violations removed in one collection change.
 */
namespace RICBox.Core;

public class ViolationCollectionChangedEventArgs : EventArgs
{
    public IList<IViolation> Added { get; }
    public IList<IViolation> Removed { get; }
    public ViolationCollectionChangedEventArgs(IList<IViolation> added, IList<IViolation> removed)
    {
        Added = added;
        Removed = removed;
    }
}
