/*
 * Lets the user choose an .rbs settings file, previews the part number and hardware revision from
 * its header, and opens it as a product. On activation it shows the open dialog when nothing is
 * selected; otherwise it re-reads the header for the existing selection. OpenSettingsFile shows a
 * busy overlay and loads the product plugin on a thread-pool thread. It then navigates to the
 * product container and publishes an AddRecentFile event. The three Selected properties are
 * bindable, and the header values feed into the plugin load.
 */
using JaldeVia.Core.Events;
using NLog;
using JaldeVia.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System;
using System.Threading.Tasks;
using JaldeVia.Core.Plugins;
using RICBox.UI.WPF.Core.Services;
using JaldeVia.Core.IO;
using System.IO.Abstractions;

namespace RICBox.ViewModels
{
    /// <summary>
    /// Provides a view model for the open project screen
    /// </summary>
    public class OpenProjectViewModel : Screen
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public OpenProjectViewModel(IEventAgg eventAggregator, INavigationController navigationController, IIODialogService ioDialogService, IMessageBoxService messageBoxService, IPluginService pluginService, 
            IFileSystem fileSystem)
        {
            _eventAggregator = eventAggregator;
            _navigationController = navigationController;
            _ioDialogService = ioDialogService;
            _messageBoxService = messageBoxService;
            _pluginService = pluginService;
            _fileSystem = fileSystem;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            if (string.IsNullOrWhiteSpace(SelectedFilename))
            {
                SelectRbsFile();
            }
            else
            {
                GetPartInfoFromSettingsFile();
            }
        }

        private void GetPartInfoFromSettingsFile()
        {
            // When the file is missing or unreadable, SelectedPartNumber and
            // SelectedHardwareRevision keep whatever values they held before, which may come from
            // a previous selection.
            if (SelectedFilename != null && _fileSystem.File.Exists(SelectedFilename))
            {
                try
                {
                    SettingsFile settings = SettingsFile.Open(SelectedFilename, _fileSystem);
                    SelectedPartNumber = settings.Header.PartNumber;
                    SelectedHardwareRevision = settings.Header.HardwareRevision;
                }
                catch (Exception e)
                {
                    // A parse failure is only logged as a warning; the user sees no message here.
                    _logger.Warn(e, "Error parsing settings file {Filename}", SelectedFilename);
                }
            }
        }

        public void SelectRbsFile()
        {
            SelectedFilename = _ioDialogService.ShowOpenDialog("Open Settings File", filter: "Settings Files (*.rbs) | *.rbs");
            // Re-reading the header right after the dialog keeps the part number and revision in
            // step with the newly chosen file.
            GetPartInfoFromSettingsFile();
        }

        public async Task OpenSettingsFile()
        {
            // A whitespace-only name is rejected along with null and empty.
            if (string.IsNullOrWhiteSpace(SelectedFilename))
            {
                _messageBoxService.ShowError("You must select a settings file to open.", "No File Selected");
                return;
            }

            // The overlay is shown before the try block, so the finally hides it on every path.
            // This includes exceptions other than PluginLoadException, which still propagate after
            // the overlay is hidden.
            _navigationController.ShowBusyOverlay();

            try
            {
                // Loading runs on the thread pool so the UI stays responsive. When invoked from
                // the UI, the await resumes there before navigation.
                var context = await Task.Run(() =>
                {
                    // The part number and revision may still be null if the header could not be
                    // read.
                    return _pluginService.LoadProductPluginFromSettings(SelectedFilename, SelectedPartNumber, SelectedHardwareRevision);
                });

                _navigationController.NavigateToProductContainer(context);

                // Published only after navigation succeeds, so a failed load never adds the file
                // to the recent list.
                _eventAggregator.Publish(new JaldeVia.UI.Core.Events.AddRecentFile { Filename = SelectedFilename });
            }
            catch (PluginLoadException e)
            {
                _messageBoxService.ShowError(e.Message, "Plugin Error");
            }
            finally
            {
                _navigationController.HideBusyOverlay();
            }
        }

        public void NavigateToHome()
        {
            _navigationController.NavigateToHome();
        }

        public string? SelectedFilename
        {
            get => _selectedFilename;
            set => SetAndNotify(ref _selectedFilename, value);
        }

        public string? SelectedHardwareRevision
        {
            get => _selectedHardwareRevision;
            set => SetAndNotify(ref _selectedHardwareRevision, value);
        }

        public string? SelectedPartNumber
        {
            get => _selectedPartNumber;
            set => SetAndNotify(ref _selectedPartNumber, value);
        }

        private readonly IEventAgg _eventAggregator;
        private readonly INavigationController _navigationController;
        private readonly IIODialogService _ioDialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IPluginService _pluginService;
        private readonly IFileSystem _fileSystem;
        private string? _selectedFilename;
        private string? _selectedPartNumber, _selectedHardwareRevision;
    }
}
