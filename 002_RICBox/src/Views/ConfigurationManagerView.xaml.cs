/*
 * Window code-behind for the configuration manager; only loads its XAML.
 */
using AdonisUI.Controls;

namespace RICBox.Views
{
    public partial class ConfigurationManagerView : AdonisWindow
    {
        public ConfigurationManagerView()
        {
            InitializeComponent();
        }
    }
}
