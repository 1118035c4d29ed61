/*
 * Looks up register names by search term or offset, and one register by name; FindRegister may
 * return null.
 */
namespace RICBox.Core;
using System.Collections.Generic;

public interface IRegisterMap
{
    IReadOnlyList<string> Match(string searchTerm);
    IReadOnlyList<string> FindAtOffset(int offset, string? memoryName = null);
    IRegister? FindRegister(string name);
    int BytesPerRegister { get; }
    bool IsLittleEndian { get; }
}
