/*
 * Code-behind for a WPF user control that only loads its XAML-defined content when it is
 * constructed.
 */
using System.Windows.Controls;

namespace RICBox.UI.WPF.Core.Views
{
    /// <summary>
    /// Interaction logic for DataFieldLiveToolTipView.xaml
    /// </summary>
    public partial class DataFieldLiveToolTipView : UserControl
    {
        public DataFieldLiveToolTipView()
        {
            InitializeComponent();
        }
    }
}
