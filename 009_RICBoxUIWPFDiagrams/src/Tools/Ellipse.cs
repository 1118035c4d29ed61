/*
 * Defines a 100-by-70 ellipse built on RICBoxDiagramShape; its static constructor registers the
 * type with DiagramControl's item type registrator when first initialized.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;

namespace RICBox.UI.WPF.Diagrams.Tools;

public class Ellipse : RICBoxDiagramShape
{
    public const string ShapeId = "RICBoxEllipse";
    public const string ShapeName = "Ellipse";

    static Ellipse()
    {
        DiagramControl.ItemTypeRegistrator.Register(typeof(Ellipse));
    }

    public Ellipse()
    {
        Shape = BasicShapes.Ellipse;
        Width = 100;
        Height = 70;
    }
}
