/*
 * A diagram container item, registered with the diagram control, that starts as a plain 250 by 200
 * box with a visible header reading "Header". Its content padding has no top inset, so children
 * sit directly under the header.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using static DevExpress.Xpf.Diagram.DiagramControl;
using System.Windows;

namespace RICBox.UI.WPF.Diagrams.Tools
{
    public class Container : RICBoxDiagramContainer
    {
        public const string ShapeId = "RICBoxContainer";
        public const string ShapeName = "Container";

        static Container()
        {
            ItemTypeRegistrator.Register(typeof(Container));
        }

        public Container()
            : base()
        {
            Shape = StandardContainers.Plain;
            Width = 250;
            Height = 200;
            Header = "Header";
            ShowHeader = true;
            HeaderPadding = new Thickness(4);
            Padding = new Thickness(4, 0, 4, 4);
        }
    }
}
