/*
 * Code-behind for the About window; loads its XAML only.
 */
using System.Windows.Controls;
using AdonisUI.Controls;

namespace RICBox.Views
{
    public partial class AboutView : AdonisWindow
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
