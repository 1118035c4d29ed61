/*
 * Enumerable, indexable read-only collection of live fields; Contains checks a canonical name and
 * ValueChanged reports field changes.
 */
namespace RICBox.Core;

using JaldeVia.Core.Collections;
using System;
using System.Collections.Generic;

public interface IDataFieldLiveMap : IEnumerable<IDataFieldLive>, IReadOnlyIndexable<IDataFieldLive>
{
    event EventHandler<DataFieldLiveChangedEventArgs>? ValueChanged;
    bool Contains(string canonicalName);
}
