using AdonisUI.Controls;

namespace RICBox.Views;

/// <summary>
/// The export write all dialog: exports the write-all file in the product's format.
/// </summary>
public partial class ExportWriteAllView : AdonisWindow
{
    public ExportWriteAllView()
    {
        InitializeComponent();
    }
}
