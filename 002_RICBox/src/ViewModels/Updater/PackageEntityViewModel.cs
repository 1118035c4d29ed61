/*
 * Wraps one installed Package entity for binding, adding an IsNewVersionAvailable flag that
 * notifies the view when its value changes.
 */
using RICBox.Updater.Common.Database.Entities;
using Stylet;

namespace RICBox.ViewModels.Updater;

public class PackageEntityViewModel : PropertyChangedBase
{
    private bool _isNewVersionAvailable;

    public Package Package { get; set; }

    #region Properties

    public bool IsNewVersionAvailable
    {
        get => _isNewVersionAvailable;
        set => SetAndNotify(ref _isNewVersionAvailable, value);
    }

    #endregion
}
