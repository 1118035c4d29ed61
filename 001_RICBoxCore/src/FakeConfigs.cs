/*
 * Inert IConfigs implementation that holds no configs and reports a count of zero. It enumerates
 * nothing, returns null or false from every lookup and mutation, and never raises
 * CollectionChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace RICBox.Core
{
    [ExcludeFromCodeCoverage]
    public class FakeConfigs : IConfigs
    {
        public event EventHandler<ConfigCollectionChangedEventArgs> CollectionChanged;

        public void ReloadConfigs()
        {

        }

        public IConfig CreateConfig()
        {
            return null;
        }

        public bool DeleteConfig(string id)
        {
            return false;
        }

        public IConfig? FindConfig(string id)
        {
            return null;
        }

        /// <summary>
        /// The indexer returns null for any index instead of throwing an out-of-range error.
        /// </summary>
        public IConfig this[int index] => null;
        public IConfig Current => null;
        public int Count => 0;

        public IEnumerator<IConfig> GetEnumerator()
        {
            return Enumerable.Empty<IConfig>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// With no resources to release, disposal only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
