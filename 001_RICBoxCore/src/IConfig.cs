/*
 * Disposable configuration with a read-only Id and a renamable Name.
 */
namespace RICBox.Core;
using System;

public interface IConfig : IDisposable
{
    string Id { get; }
    string Name { get; set; }
}
