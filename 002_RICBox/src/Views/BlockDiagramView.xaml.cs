/*
 * Code-behind user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace RICBox.Views
{
    public partial class BlockDiagramView : UserControl
    {
        public BlockDiagramView()
        {
            InitializeComponent();
        }
    }
}
