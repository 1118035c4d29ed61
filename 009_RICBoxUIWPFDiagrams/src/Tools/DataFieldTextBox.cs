/*
 * A text box diagram item bound to a product data field through DataFieldContentItem, registered
 * with the diagram control and sized 120 by 30 with a transparent border.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using static DevExpress.Xpf.Diagram.DiagramControl;
using System.Windows.Media;

namespace RICBox.UI.WPF.Diagrams.Tools
{
    public class DataFieldTextBox : DataFieldContentItem
    {
        public const string ShapeId = "DataFieldTextBox";
        public const string ShapeName = "Text Box";

        static DataFieldTextBox()
        {
            ItemTypeRegistrator.Register(typeof(DataFieldTextBox));
        }

        public DataFieldTextBox()
            : base()
        {
            Width = 120;
            Height = 30;
            BorderBrush = Brushes.Transparent;
        }
    }
}
