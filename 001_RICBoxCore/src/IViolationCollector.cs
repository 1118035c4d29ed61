/*
 * Exposes a violation list and an event reporting added and removed violations.
 */
namespace RICBox.Core;

using System;
using System.Collections.Generic;

public interface IViolationCollector
{
    IList<IViolation> Violations { get; }
    event EventHandler<ViolationCollectionChangedEventArgs> CollectionChanged;
}
