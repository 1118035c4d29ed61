using JaldeVia.Core.Events;
using RICBox.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System.Windows.Threading;

namespace RICBox.ViewModels
{
    /// <summary>
    /// Defines a view model type that has access to the <see cref="ProductPluginContext"/> object model.
    /// </summary>
    public class PowerEstimateViewModel : Screen, IHaveProductContext
    {
        public string? PowerEstimateDisplay
        {
            get => _powerEstimate;
            set => SetAndNotify(ref _powerEstimate, value);
        }

        public PowerEstimateViewModel(IEventAgg eventAggregator)
        {
            base.DisplayName = ProductContainerSideBarViewModel.PowerEstimateTabName;
            _eventAggregator = eventAggregator;
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // The estimate is recomputed on each activation, so the report reflects settings
            // changed since the last visit.
            Context.UpdateProductPowerEstimate();
            PowerEstimateDisplay = Context.PowerEstimateReport;
        }

        /// <summary>
        /// Returns the context of the product plug-in.
        /// </summary>
        public ProductPluginContext Context
        {
            // Requires the parent to implement IHaveProductContext; otherwise the cast throws.
            get => ((IHaveProductContext)Parent).Context;
        }

        private readonly IEventAgg _eventAggregator;
        private string? _powerEstimate;
    }
}
