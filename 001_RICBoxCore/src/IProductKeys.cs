/*
 * Lists, checks and installs keys as Guids; the string overloads take GUID text.
 */
namespace RICBox.Core;

using System;
using System.Collections.Generic;

public interface IProductKeys
{
    List<Guid> GetInstalledKeys();
    bool HasKey(Guid key);
    bool HasKey(string key);
    void InstallKeys(params Guid[] guids);
    void InstallKeys(params string[] guidStrings);
}
