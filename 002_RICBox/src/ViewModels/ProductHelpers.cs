/*
 * Shared helpers for the product screens: the unsaved-changes prompt, saving settings to a .rbs
 * file, and publishing title bar text through the event aggregator.
 */
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.UI.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.Events;
using System.IO;

namespace RICBox.ViewModels
{
    public static class ProductHelpers
    {
        public static MessageBoxResult AskToSaveIfProductIsDirty(IMessageBoxService messageBoxService)
        {
            return messageBoxService.ShowMessage(
                "There are unsaved changes, do you want to save?",
                "Save Changes", MessageBoxButton.YesNoCancel,
                MessageBoxImage.Question, MessageBoxResult.Yes,
                MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Uses the context's current filename unless it is blank or promptForFilename is set, in
        /// which case the save dialog asks for one. A cancelled dialog returns without saving.
        /// After saving, it stores the filename, publishes it as a recent file and updates the
        /// title bar.
        /// </summary>
        public static void SaveSettings(
            ProductPluginContext context,
            IIODialogService ioDialogService,
            IEventAgg eventAggregator,
            bool promptForFilename = false)
        {
            var filename = context.CurrentSettingsFilename;
    
            if (string.IsNullOrWhiteSpace(filename) ||
                promptForFilename)
            {
                filename = ioDialogService.ShowSaveDialog(
                    "Save Settings File",
                    filter: "Settings Files (*.rbs) | *.rbs");
            }

            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }

            context.Product.SaveSettings(filename);
            context.CurrentSettingsFilename = filename;

            eventAggregator.Publish(new AddRecentFile() { Filename = filename });

            SetRICBoxTitleBar(context, eventAggregator);
        }

        public static void SetRICBoxTitleBar(
            ProductPluginContext context,
            IEventAgg eventAggregator)
        {
            // Shows only the file name, so settings\board.rbs becomes board.rbs, with the full
            // path as the tool tip. Without a filename, the title reads Untitled.
            if (!string.IsNullOrWhiteSpace(context.CurrentSettingsFilename))
            {
                var pathSplit = Path.GetFileName(context.CurrentSettingsFilename);
                eventAggregator.Publish(new SetTitleBar()
                {
                    Text = pathSplit,
                    ToolTip = context.CurrentSettingsFilename
                });
            }
            else
            {
                eventAggregator.Publish(new SetTitleBar() { Text = "Untitled" });
            }
        }

        public static void ClearRICBoxTitleBar(IEventAgg eventAggregator)
        {
            // Publishes a SetTitleBar whose Text and ToolTip are left unset.
            eventAggregator.Publish(new SetTitleBar());
        }
    }
}
