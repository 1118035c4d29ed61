using System;
using System.Diagnostics.CodeAnalysis;

namespace JaldeVia.Core.Util
{
  /// <summary>
  /// Maps the running process to the platform tag used when choosing Python packages; only x86 and
  /// x64 are supported.
  /// </summary>
  public static class Runtime
  {
    /// <summary>
    /// Gets a string along the lines of "win_x64" when on a 64-bit windows machine, etc.  This
    /// corresponds to the platform tags used in the pypi server.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static string PythonPlatformString => GetPlatformString(
        System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture, IsWindows);

    internal static string GetPlatformString(
        System.Runtime.InteropServices.Architecture arch, bool isWindows)
    {
      // Any other architecture, such as Arm64, throws PlatformNotSupportedException instead of
      // returning a tag.
      return arch switch
      {
        System.Runtime.InteropServices.Architecture.X86 => isWindows ? "win32" : "manylinux1_i686",
        System.Runtime.InteropServices.Architecture.X64 => isWindows ? "win_amd64" : "manylinux1_x86_64",
        _ => throw new PlatformNotSupportedException(),
      };
    }

    /// <summary>
    /// Windows and Linux are tested separately, so on other systems both are false.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static bool IsWindows =>
      System.Runtime.InteropServices.RuntimeInformation
        .IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows);

    [ExcludeFromCodeCoverage]
    public static bool IsLinux =>
      System.Runtime.InteropServices.RuntimeInformation
        .IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);
  }
}
