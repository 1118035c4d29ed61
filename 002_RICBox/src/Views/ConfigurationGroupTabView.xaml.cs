/*
 * User control code-behind whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace RICBox.Views
{
    public partial class ConfigurationGroupTabView : UserControl
    {
        public ConfigurationGroupTabView()
        {
            InitializeComponent();
        }
    }
}
