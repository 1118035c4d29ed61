namespace RICBox.ViewModels.Updater;

/// <summary>
/// Plain data holder with no change notification.
/// </summary>
public class DependencyViewModel
{
    /// <summary>
    /// Gets or sets the identifier of the depedency.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the version range of the dependency.
    /// </summary>
    public string VersionRange { get; set; }
}
