/*
 * Window view model for a sub-diagram that hosts one DiagramViewModel. The opener sets Context,
 * DiagramXml and DeviceId before showing it. On first activation it subscribes to events, creates
 * the inner diagram and copies the XML and device id into it; on close it unsubscribes. When a
 * product plugin is unloading, it asks on the UI thread to close itself.
 */
using DevExpress.Diagram.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Plugins.Events;
using RICBox.Core;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System;

namespace RICBox.UI.WPF.Diagrams.ViewModels
{
    public class SubDiagramViewModel : Conductor<DiagramViewModel>, IRequireProductContext, IRequireDeviceId, IHandleEvent<PluginUnloading<ProductPluginContext, IProductPlugin>>
    {
        private readonly IEventAgg _eventAggregator;
        private readonly Func<DiagramViewModel> _diagramFunc;

        private string _diagramXml;
        private string? _deviceId = null;

        public SubDiagramViewModel(IEventAgg eventAggregator, Func<DiagramViewModel> diagramFunc)
        {
            this._eventAggregator = eventAggregator;
            this._diagramFunc = diagramFunc;           
        }

        /// <summary>
        /// Runs only once, so DiagramXml or DeviceId set after first activation are not copied to
        /// the inner diagram.
        /// </summary>
        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();
            _eventAggregator.Subscribe(this);
            ActiveItem = _diagramFunc.Invoke();
            ActiveItem.DiagramXml = this.DiagramXml;
            ActiveItem.DeviceId = this.DeviceId;
        }

        protected override void OnClose()
        {
            base.OnClose();
            _eventAggregator.Unsubscribe(this);
        }      

        public ProductPluginContext Context { get; set; }

        public string DiagramXml
        {
            get => _diagramXml;
            set => SetAndNotify(ref _diagramXml, value);
        }
        
        public string? DeviceId
        {
            get => _deviceId;
            set => SetAndNotify(ref _deviceId, value);
        }

        /// <summary>
        /// The close request is queued to the UI thread because the event may arrive on another
        /// thread.
        /// </summary>
        public void Handle(PluginUnloading<ProductPluginContext, IProductPlugin> e)
        {
            Execute.OnUIThreadAsync(() => RequestClose());
        }
    }
}
