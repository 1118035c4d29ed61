/*
 * Builds the default per-plugin Python environment path and names the Python version supported.
 */
using JaldeVia.Core.IO;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace JaldeVia.Core.Python
{
  public static class RICBoxPython
  {
    public const string RICBOX_PYENV = "RICBOX_PYENV";
    // pythonnet 3.2.1, the one NuGet serves, embeds Python 3.11 and later only (no 3.9 ABI).
    public static Version SupportedVersion { get; } = new Version(3, 11);

    /// <summary>
    /// Example: name Foo on X64 gives R_Foo-x64 under DefaultPaths.RICBoxPythonEnvironmentsPath.
    /// </summary>
    public static string GetDefaultPyenvPath(string name, Architecture arch) =>
        Path.Combine(DefaultPaths.RICBoxPythonEnvironmentsPath, $"R_{name}{GetArchSuffix(arch)}");

    public static string GetArchSuffix(Architecture arch)
    {
      // Every other architecture, Arm64 included, maps to -x86.
      if (arch == Architecture.X64)
        return "-x64";
      return "-x86";
    }
  }
}
