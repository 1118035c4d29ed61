/*
 * Defines a 100-by-70 rectangle built on RICBoxDiagramShape; its static constructor registers the
 * type with DiagramControl's item type registrator when first initialized.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;

namespace RICBox.UI.WPF.Diagrams.Tools;

public class Rectangle : RICBoxDiagramShape
{
    public const string ShapeId = "RICBoxRectangle";
    public const string ShapeName = "Rectangle";

    static Rectangle()
    {
        DiagramControl.ItemTypeRegistrator.Register(typeof(Rectangle));
    }

    public Rectangle()
    {
        Shape = BasicShapes.Rectangle;
        Width = 100;
        Height = 70;
    }
}
