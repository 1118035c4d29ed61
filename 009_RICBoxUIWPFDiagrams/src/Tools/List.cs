/*
 * Defines a diagram list on RICBoxDiagramList with a plain container shape, a visible "Header"
 * header, vertical orientation and a 250-by-200 size; its static constructor registers the type
 * with the diagram.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;

namespace RICBox.UI.WPF.Diagrams.Tools;

public class List : RICBoxDiagramList
{
    public const string ShapeId = "RICBoxList";
    public const string ShapeName = "List";

    static List()
    {
        DiagramControl.ItemTypeRegistrator.Register(typeof(List));
    }

    public List()
    {
        Shape = StandardContainers.Plain;
        Width = 250;
        Height = 200;
        Header = "Header";
        ShowHeader = true;
        Orientation = Orientation.Vertical;
        HeaderPadding = new Thickness(4);
        Padding = new Thickness(4, 0, 4, 4);
    }
}
