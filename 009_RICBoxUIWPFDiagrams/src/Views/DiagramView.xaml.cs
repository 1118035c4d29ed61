/*
 * Code-behind for a WPF control hosting a DevExpress diagram, whose bar item click handlers change
 * its view by toggling a pan-zoom overview and by fitting, resetting or stepping the zoom. The
 * handlers use elements that InitializeComponent creates.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Diagram;
using System.Windows;
using System.Windows.Controls;

namespace RICBox.UI.WPF.Diagrams.Views
{
    /// <summary>
    /// Interaction logic for DiagramView.xaml
    /// </summary>
    public partial class DiagramView : UserControl
    {
        public DiagramView()
        {
            InitializeComponent();
        }

        private void ShowPanZoom_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Any state other than Visible, including Hidden, becomes Visible, so the first click
            // always shows it.
            DiagramPanZoomControl.Visibility = (DiagramPanZoomControl.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ZoomFit_ItemClick(object sender, ItemClickEventArgs e)
        {
            Diagram.FitToDrawing();
        }

        private void Zoom100_ItemClick(object sender, ItemClickEventArgs e)
        {
            // A ZoomFactor of 1 is 100% scale.
            Diagram.ZoomFactor = 1;
        }

        private void ZoomOut_ItemClick(object sender, ItemClickEventArgs e)
        {
            Diagram.ZoomOut();
        }

        private void ZoomIn_ItemClick(object sender, ItemClickEventArgs e)
        {
            Diagram.ZoomIn();
        }
    }
}
