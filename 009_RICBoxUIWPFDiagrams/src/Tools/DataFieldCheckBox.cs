/*
 * A check box diagram item bound to a product data field through DataFieldContentItem; it
 * registers its type with the diagram control and starts at 120 by 30 with a transparent border.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using static DevExpress.Xpf.Diagram.DiagramControl;
using RICBox.Core.ViewModels;
using System.Windows.Media;

namespace RICBox.UI.WPF.Diagrams.Tools
{
    public class DataFieldCheckBox : DataFieldContentItem
    {
        public const string ShapeId = "DataFieldCheckBox";
        public const string ShapeName = "Check Box";

        static DataFieldCheckBox()
        {
            ItemTypeRegistrator.Register(typeof(DataFieldCheckBox));
        }

        public DataFieldCheckBox()
            : base()
        {
            Width = 120;
            Height = 30;
            BorderBrush = Brushes.Transparent;
        }    
    }
}
