/*
 * Window that shows a sub-diagram and sizes itself to the diagram's content. On first load it fits
 * and centres itself on its screen, then detaches from its owner window but keeps a reference to
 * it, so that closing reactivates that window.
 */
using AdonisUI.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace RICBox.UI.WPF.Diagrams.Views
{
    public partial class SubDiagramView : AdonisWindow
    {
        private bool _firstLoad = true;
        private Window? _owner = null;
        public SubDiagramView()
        {
            Loaded += SubDiagramView_Loaded;
            Closing += SubDiagramView_Closing;
            InitializeComponent();
        }

        private void SubDiagramView_Closing(object? sender, CancelEventArgs e)
        {
            _owner?.Activate();
        }
        private void SubDiagramView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once; the flag limits fitting and owner handling to the
            // first time.
            if (_firstLoad)
            {
                FitWindowToDiagram();
                _owner = Owner;
                // Once Owner is cleared, this window is no longer kept above its owner or
                // minimized with it; the saved reference is activated on close.
                Owner = null;
                _firstLoad = false;
            }
        }
        public void FitWindowToDiagram()
        {
            if (DiagramContentControl.Content is DiagramView diagramView)
            {
                var bounds = diagramView.Diagram.Controller.ItemsBounds;
                var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
                // The screen bounds are in pixels; the window's size and position in
                // device-independent units.
                var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(this);
                // The window is capped at 80 percent of the screen. For example, a 1920-pixel-wide
                // screen at 150% scaling gives 0.8 × 1920 / 1.5 = 1024 units.
                int maxWidth = (int)(0.8 * screen.Bounds.Width / dpi.DpiScaleX);
                int maxHeight = (int)(0.8 * screen.Bounds.Height / dpi.DpiScaleY);
                // Adds 100 units of margin to the bounds of the diagram's items before applying
                // the cap.
                double w = bounds.Width + 100;
                double h = bounds.Height + 100;
                Width = Math.Min(w, maxWidth);
                Height = Math.Min(h, maxHeight);
                // Centering uses the size just assigned; ActualWidth and ActualHeight may still hold
                // the previous layout size.
                Left = screen.Bounds.Left / dpi.DpiScaleX + (screen.Bounds.Width / dpi.DpiScaleX - Width) / 2;
                Top = screen.Bounds.Top / dpi.DpiScaleY + (screen.Bounds.Height / dpi.DpiScaleY - Height) / 2;
            }
        }
    }
}
