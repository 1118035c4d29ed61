namespace JaldeVia.Core;

/// <summary>
/// Releases subscriptions and other links of an object that is no longer shown.
/// </summary>
public interface ICleanup
{
    void Cleanup();
}
