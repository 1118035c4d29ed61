/*
 * Reports whether the process was started with a --internal argument, matched after lower-casing
 * and trimming each argument.
 */
using JaldeVia.Core.Util;

namespace RICBox.Core;

public static class Mode
{
    private static JaldeVia.Core.IEnvironment? _environment;

    internal static JaldeVia.Core.IEnvironment Environment
    {
        // When nothing has been assigned, every read builds a fresh default environment without
        // storing it.
        get => _environment ?? new JaldeVia.Core.Environment();
        set => _environment = value;
    }

    public static bool IsInternal => Environment.GetCommandLineArgs().Select(x=>x.ToLowerInvariant().Trim()).Contains("--internal");
}
