/*
 * Install status of a Package, stored in its State column as an integer.
 */
namespace RICBox.Updater.Common.Database.Entities;

public enum PackageState
{
    Queued,
    Pending,
    Installed,
    Error,
}
