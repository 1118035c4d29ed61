using JaldeVia.Core.Interfaces;

namespace RICBox.Core
{
    /// <summary>
    /// Event Args for the <see cref="IDataFieldLiveMap.ValueChanged"/> event.
    /// </summary>
    public class DataFieldLiveChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The canonical name of the changed data field.
        /// </summary>
        public string CanonicalName { get; }

        /// <summary>
        /// The property of the data field that was changed.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFieldLiveChangedEventArgs"/> class.
        /// </summary>
        /// <param name="canonicalName">The canonical name of the changed data field.</param>
        /// <param name="propertyName">The property that was changed.</param>
        public DataFieldLiveChangedEventArgs(string canonicalName, string propertyName)
        {
            // Both values are stored as given with no null or empty check, so handlers must not
            // assume either is set.
            CanonicalName = canonicalName;
            PropertyName = propertyName;
        }
    }
}
