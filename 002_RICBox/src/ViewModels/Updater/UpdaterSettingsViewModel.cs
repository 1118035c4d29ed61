/*
 * Shows two updater settings for editing. Values are copied from the settings object once when the
 * screen is built. Each setter writes a new value back to the settings object only when it
 * changed.
 */
using RICBox.UI.WPF.Core;
using Stylet;

namespace RICBox.ViewModels.Updater
{
    public class UpdaterSettingsViewModel : Screen
    {
        private readonly IRICBoxSettings _settings;
        private string _updateServerUrl;
        private bool _notifyNewPrereleaseVersions;

        /// <summary>
        /// The getters read only these fields, so later changes made elsewhere to the settings
        /// object don't appear here.
        /// </summary>
        public UpdaterSettingsViewModel(IRICBoxSettings settings)
        {
            _settings = settings;
            DisplayName = "Updater Settings";
            _updateServerUrl = _settings.UpdateServerUrl;
            _notifyNewPrereleaseVersions = _settings.SearchAndNotifyPrereleaseVersions;
        }
        public string UpdateServerUrl
        {
            get => _updateServerUrl;
            set
            {
                // SetAndNotify returns false for an equal value, so an unchanged assignment skips
                // the settings write.
                if (SetAndNotify(ref _updateServerUrl, value))
                {
                    _settings.UpdateServerUrl = value;
                }
            }
        }

        public bool NotifyNewPrereleaseVersions
        {
            get => _notifyNewPrereleaseVersions;
            set
            {
                if (SetAndNotify(ref _notifyNewPrereleaseVersions, value))
                {
                    _settings.SearchAndNotifyPrereleaseVersions = value;
                }
            }
        }
    }
}
