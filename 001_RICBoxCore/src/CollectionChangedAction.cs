/*
 * The three kinds of change a collection notification can report.
 */
namespace RICBox.Core;

public enum CollectionChangedAction
{
    Add,
    Remove,
    Replace,
}
