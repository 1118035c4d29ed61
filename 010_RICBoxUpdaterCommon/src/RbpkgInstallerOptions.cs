/*
 * Settings for one installer run. By default it waits up to 30 seconds, does not wait or restart
 * RICBox, and verifies signatures.
 */
using System;
using System.Collections.Generic;

namespace RICBox.Updater.Common;

public class RbpkgInstallerOptions
{
    /// <summary>
    /// Each access builds a new instance, so its PublicKeys list is never shared between callers.
    /// </summary>
    public static RbpkgInstallerOptions Default => new();
    
    public TimeSpan WaitTimeoutTimeSpan { get; init; } = TimeSpan.FromSeconds(30);
    public bool WaitForRICBoxToExit { get; init; }
    public bool StartRICBoxAfterUpdates { get; init; }
    public bool VerifyPackageSignatures { get; init; } = true;
    public List<byte[]> PublicKeys { get; init;  } = new List<byte[]>();
}
