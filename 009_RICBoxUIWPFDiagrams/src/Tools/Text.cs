/*
 * Defines a borderless text shape: a 100-by-30 transparent rectangle with zero stroke and black
 * foreground whose content starts as its own name, "Text"; the static constructor registers the
 * type with the diagram.
 */
using System.Windows.Media;
using DevExpress.Xpf.Diagram;

namespace RICBox.UI.WPF.Diagrams.Tools;

public class Text : RICBoxDiagramShape
{
    public const string ShapeId = "RICBoxText";
    public const string ShapeName = "Text";

    static Text()
    {
        DiagramControl.ItemTypeRegistrator.Register(typeof(Text));
    }

    public Text()
    {
        Shape = DevExpress.Diagram.Core.BasicShapes.Rectangle;
        Width = 100;
        Height = 30;
        Foreground = Brushes.Black;
        Background = Brushes.Transparent;
        StrokeThickness = 0;
        Content = ShapeName;
    }
}
