using AdonisUI.Controls;

namespace RICBox.Views;

/// <summary>
/// The download progress dialog: message, progress and cancel.
/// </summary>
public partial class DownloadProgressView : AdonisWindow
{
    public DownloadProgressView()
    {
        InitializeComponent();
    }
}
