using AdonisUI.Controls;

namespace RICBox.Views;

/// <summary>
/// The import product key dialog: keys typed or read from a file, and the installed keys.
/// </summary>
public partial class ImportProductKeyView : AdonisWindow
{
    public ImportProductKeyView()
    {
        InitializeComponent();
    }
}
