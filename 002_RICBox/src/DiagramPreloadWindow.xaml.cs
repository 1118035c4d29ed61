using System.Windows;
using System.Windows.Controls;

namespace RICBox;

/// <summary>
/// Hidden preload window that renders the diagram control off-screen once at startup
/// to trigger XAML lazy-load of all diagram templates and style resources.
/// </summary>
public partial class DiagramPreloadWindow : Window
{
    /// <summary>
    /// PreloadDiagramResources shows this window and closes it straight after.
    /// </summary>
    public DiagramPreloadWindow()
    {
        InitializeComponent();
    }
}
