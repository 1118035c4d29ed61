/*
 * Defines a 100-by-70 triangle built on RICBoxDiagramShape; its static constructor registers the
 * type with DiagramControl's item type registrator when first initialized.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;

namespace RICBox.UI.WPF.Diagrams.Tools;

public class Triangle : RICBoxDiagramShape
{
    public const string ShapeId = "RICBoxTriangle";
    public const string ShapeName = "Triangle";

    static Triangle()
    {
        DiagramControl.ItemTypeRegistrator.Register(typeof(Triangle));
    }

    public Triangle()
    {
        Shape = BasicShapes.Triangle;
        Width = 100;
        Height = 70;
    }
}
