/*
 * Immutable carrier for one config collection change: the action, the config removed and the
 * config added, exactly as passed to the constructor.
 */
using System;

namespace RICBox.Core
{
    public class ConfigCollectionChangedEventArgs : EventArgs
    {
        public CollectionChangedAction CollectionAction { get; }

        public IConfig OldItem { get; }

        public IConfig NewItem { get; }

        public ConfigCollectionChangedEventArgs(CollectionChangedAction collectionAction, IConfig oldItem, IConfig newItem)
        {
            CollectionAction = collectionAction;
            OldItem = oldItem;
            NewItem = newItem;
        }
    }
}
