/*
 * A combo box diagram item bound to a product data field through DataFieldContentItem, registered
 * with the diagram control and sized 120 by 30 with a transparent border.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using static DevExpress.Xpf.Diagram.DiagramControl;
using System.Windows.Media;

namespace RICBox.UI.WPF.Diagrams.Tools
{
    public class DataFieldComboBox : DataFieldContentItem
    {
        public const string ShapeId = "DataFieldComboBox";
        public const string ShapeName = "Combo Box";

        static DataFieldComboBox()
        {
            ItemTypeRegistrator.Register(typeof(DataFieldComboBox));
        }

        public DataFieldComboBox()
            : base()
        {
            Width = 120;
            Height = 30;
            BorderBrush = Brushes.Transparent;
        }
    }
}
