/*
 * User control code-behind that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace RICBox.Views
{
    public partial class ConfigurationCompositeTabView : UserControl
    {
        public ConfigurationCompositeTabView()
        {
            InitializeComponent();
        }
    }
}
