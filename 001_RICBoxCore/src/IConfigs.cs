/*
 * Disposable, enumerable and indexable set of configurations with one Current, created, found or
 * deleted by id; FindConfig may return null.
 */
using System;
using System.Collections.Generic;

namespace RICBox.Core;

public interface IConfigs : IEnumerable<IConfig>, IDisposable
{
    void ReloadConfigs();
    IConfig CreateConfig();
    bool DeleteConfig(string id);
    IConfig? FindConfig(string id);
    IConfig Current { get; }
    IConfig this[int index] { get; }
    int Count { get; }
}
