using Cake.Frosting;
using RICBox.Updater.Common;

namespace RICBox
{
    /// <summary>
    /// The main task has no body; running it runs Install first through the dependency.
    /// </summary>
    [IsDependentOn(typeof(Install))]
    public sealed class RbpacMain : RbpacTask
    {
    }
}
