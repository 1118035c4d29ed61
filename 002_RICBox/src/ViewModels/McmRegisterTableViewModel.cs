/*
 * Groups one device's memory pages as tabs, activates the first page on its first activation, and
 * passes the product context down from its parent.
 */
using Stylet;
using RICBox.UI.WPF.Core.Plugins;
using System.Linq;

namespace RICBox.ViewModels
{
    public class McmRegisterTableViewModel : Conductor<IScreen>.Collection.OneActive, IHaveProductContext
    {
        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();
            this.ActivateItem( this.Items.FirstOrDefault() );
        }

        public ProductPluginContext Context => this.Parent.As<IHaveProductContext>().Context;
    }
}
