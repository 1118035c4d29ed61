/*
 * Product key dialog that shows the installed keys and installs new ones, typed in or loaded from
 * a text file. The entered text is split on whitespace and passed to the key store in one call.
 * The installed list is then read again and the entry box cleared.
 */
using NLog;
using JaldeVia.Core;
using RICBox.Core;
using Stylet;
using System.IO.Abstractions;

namespace RICBox.ViewModels
{
    public class ImportProductKeyViewModel : Screen
    {
        private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

        private readonly IIODialogService _ioDialogService;
        private readonly IFileSystem _filesystem;
        private readonly IProductKeys _productKeys;
        private string? _guidTextEntry;
        private string? _installedGuids;

        public ImportProductKeyViewModel(IIODialogService ioDialogService, IFileSystem filesystem,IProductKeys productKeys)
        {
            _ioDialogService = ioDialogService;
            _filesystem = filesystem;
            _productKeys = productKeys;
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();
            RefreshInstalledGuids();
        }

        public void ImportGuidsFromFile()
        {
            var filepath = _ioDialogService.ShowOpenDialog("Open File", filter: "All Text Files (*.txt) | *.txt");
            if (filepath != null)
            {
                // The file contents replace the entry box rather than adding to it, trimmed of
                // leading and trailing whitespace.
                GuidsToImport = _filesystem.File.ReadAllText(filepath).Trim();
            }
        }

        public void ImportGuids()
        {
            if (!string.IsNullOrWhiteSpace(GuidsToImport))
            {
                // Split() with no arguments splits on any whitespace, so keys may be on separate
                // lines or separated by spaces. Runs of whitespace also produce empty entries, and
                // those are passed along too.
                _productKeys.InstallKeys(GuidsToImport.Split());
                RefreshInstalledGuids();
                // Cleared only after the install returns, so if InstallKeys throws, the typed text
                // stays in place.
                GuidsToImport = string.Empty;
            }
        }

        public void RefreshInstalledGuids()
        {
            var installed = _productKeys.GetInstalledKeys();
            if (installed.Count > 0)
            {
                // Shows the keys one per line, or "None" when nothing is installed.
                InstalledGuids = string.Join(System.Environment.NewLine, installed.Select(x => x.ToString()));
            }
            else
            {
                InstalledGuids = "None";
            }
        }

        public string? GuidsToImport { get => _guidTextEntry; set => SetAndNotify(ref _guidTextEntry, value); }

        public string? InstalledGuids { get => _installedGuids; set => SetAndNotify(ref _installedGuids, value); }
    }
}
