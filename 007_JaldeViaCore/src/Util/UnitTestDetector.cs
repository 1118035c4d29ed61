/*
 * True when the current process name starts with testhost, ignoring case, as the dotnet test host
 * process does.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace JaldeVia.Core.Util
{
  [ExcludeFromCodeCoverage]
  public static class UnitTestDetector
  {
    public static bool IsInUnitTest =>
      Process.GetCurrentProcess().ProcessName.StartsWith("testhost", StringComparison.OrdinalIgnoreCase);
  }
}
