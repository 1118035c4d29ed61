/*
 * Export screen that asks for a target file and has the product write its write-all export there.
 * The file type offered depends on the product's export format field: one value gets an XML filter
 * and any other value gets a plain text filter.
 */
using RICBox.UI.WPF.Core.Plugins;
using JaldeVia.Core;
using Stylet;

namespace RICBox.ViewModels
{
    public class ExportWriteAllViewModel : Screen, IRequireProductContext
    {
        public ProductPluginContext Context { get; set; } = null!;

        private readonly IIODialogService _ioDialogService;

        public ExportWriteAllViewModel(IIODialogService ioDialogService)
        {
            _ioDialogService = ioDialogService;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Context is injected after construction, so a missing one is only caught on
            // activation.
            if (Context == null)
            {
                throw new InvalidOperationException("This view model requires product context but it is null");
            }
        }

        public void ExportWriteAll()
        {
            string? filename;
            // The field is looked up by key through the indexer, and its display text is compared
            // exactly.
            if (Context.Product.DataFieldMap["export_writeall_format"].ValueAsTypeDisplay == "AARDVARK")
            {
                filename = _ioDialogService.ShowSaveDialog("Export Write All", filter: "Aardvark XML Files|*.xml");
            }
            else
            {
                filename = _ioDialogService.ShowSaveDialog("Export Write All", filter: "Text Files|*.txt");
            }
            // A cancelled or blank dialog result skips the export.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                Context.Product.ExportWriteAll(filename);
            }
        }
    }
}
