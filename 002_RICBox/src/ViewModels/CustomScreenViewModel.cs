/*
 * Tab that, on its first activation, shows the custom screen from the product context borrowed
 * from its parent as its single active item.
 */
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels
{
    public class CustomScreenViewModel : Conductor<IScreen>, IHaveProductContext
    {
        public CustomScreenViewModel()
        {
            DisplayName = ProductContainerSideBarViewModel.CustomTabName;
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();
            var screen = Context.GetCustomScreen();
            ActiveItem = screen;
        }

        public ProductPluginContext Context => Parent.As<IHaveProductContext>()!.Context;
    }
}
