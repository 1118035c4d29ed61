/*
 * Control panel tab that refreshes the shared product context each time it is activated. It
 * forwards link requests as OpenUri events on the event aggregator.
 */
using JaldeVia.Core.Events;
using JaldeVia.UI.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels
{
    public class ControlPanelViewModel : Screen, IHaveProductContext
    {
        private readonly IEventAgg _eventAggregator;

        public ControlPanelViewModel(IEventAgg eventAggregator)
        {
            DisplayName = ProductContainerSideBarViewModel.ControlPanelTabName;
            _eventAggregator = eventAggregator;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            Context.Refresh();
        }

        public void OpenUrl(Uri uri)
        {
            _eventAggregator.Publish(new OpenUri { Uri = uri });
        }

        /// <summary>
        /// The context is borrowed from the parent, so this screen only works inside a parent that
        /// has one.
        /// </summary>
        public ProductPluginContext Context => Parent.As<IHaveProductContext>()!.Context;
    }
}
