// Stand-in for the diagram library's overview panel: draws a scaled live copy of its Diagram's page;
// a click there scrolls the diagram to centre on that point.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.Xpf.Diagram;

public class DiagramPanAndZoomControl : Control
{
    public static readonly DependencyProperty DiagramProperty = DependencyProperty.Register(nameof(Diagram), typeof(DiagramControl), typeof(DiagramPanAndZoomControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (d, e) =>
        {
            var control = (DiagramPanAndZoomControl)d;
            if (e.OldValue is DiagramControl old)
                old.RootChanged -= control.OnRootChanged;
            if (e.NewValue is DiagramControl diagram)
                diagram.RootChanged += control.OnRootChanged;
        }));

    private void OnRootChanged(object? sender, EventArgs e) => InvalidateVisual();

    public DiagramControl? Diagram
    {
        get => (DiagramControl?)GetValue(DiagramProperty);
        set => SetValue(DiagramProperty, value);
    }

    protected override void OnRender(DrawingContext dc)
    {
        // The brush follows the page as it changes; a new document brings a new page (OnRootChanged).
        Brush page = Diagram is null ? Brushes.White : new VisualBrush { Visual = Diagram.Root, Stretch = Stretch.Uniform };
        dc.DrawRectangle(Brushes.White, null, new Rect(RenderSize));
        dc.DrawRectangle(page, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        var point = e.GetPosition(this);
        Diagram?.ScrollTo(point.X / ActualWidth, point.Y / ActualHeight);
    }
}
