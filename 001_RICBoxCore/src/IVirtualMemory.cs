/*
 * Store of ulong words, optionally split into named memories. Read and Write start at the
 * beginning, while the AtOffset variants start at a given offset. GetRegisterCount and
 * GetRegisterOffset describe a memory's extent, and Changed reports changes.
 */
namespace RICBox.Core;
using System;
using System.Collections.Generic;

public interface IVirtualMemory
{
    event EventHandler<VirtualMemoryChangedEventArgs>? Changed;

    bool HasMemTypes { get; }

    ulong[] Read(int length, string? memoryName = null);
    ulong[] ReadAtOffset(int offset, int length, string? memoryName = null);
    void Write(IEnumerable<ulong> data, string? memoryName = null);
    void WriteAtOffset(int offset, IEnumerable<ulong> data, string? memoryName = null);

    int GetRegisterCount(string? memoryName = null);
    int GetRegisterOffset(string? memoryName = null);

    IReadOnlyList<string> MemoryNames { get; }
}
