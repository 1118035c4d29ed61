/*
 * View model for a diagram screen that can open other diagrams in separate windows.
 * CreateOrActivateSubDiagram gets a named diagram's XML through a published DiagramXmlRequest and,
 * when an index is given, rewrites its index keys. It then builds the window title and either
 * brings an existing window with that title to the front or shows a new SubDiagramViewModel from
 * the factory. The new view model receives this screen's product context, the title, the XML and
 * the device id. The context itself is read from the parent screen.
 */
using DevExpress.Xpf.Diagram;
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins.Events;
using JaldeVia.UI.WPF.Common.Extensions;
using RICBox.Core;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

namespace RICBox.UI.WPF.Diagrams.ViewModels
{
    public class DiagramViewModel : Screen, IHaveProductContext, IRequireDeviceId
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        private readonly IEventAgg _eventAggregator;
        private readonly IWindowManager _windowManager;
        private readonly Func<SubDiagramViewModel> _subDiagramFunc;

        private string _diagramXml;
        private string? _deviceId = null;

        public DiagramViewModel(IEventAgg eventAggregator, IWindowManager windowManager, Func<SubDiagramViewModel> subDiagramFunc)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            _subDiagramFunc = subDiagramFunc;
        }

        [ExcludeFromCodeCoverage]
        public void CreateOrActivateSubDiagram(string diagramName, string? index = null, string? title = null, bool modal = false, string? deviceId = null)
        {
            if (string.IsNullOrWhiteSpace(diagramName))
            {
                _logger.Error($"Caller tried to open a diagram dialog without specifying a diagram name.");
                return;
            }

            // An empty title is treated as no title so it gets derived below; a whitespace-only
            // title is kept as given.
            if (title == string.Empty)
                title = null;

            string? dialogXml = null;
            // The callback sets dialogXml, and the check below reads it right after Publish, so
            // only a handler that calls back before Publish returns supplies the XML.
            _eventAggregator.Publish(new DiagramXmlRequest(diagramName, x => dialogXml = x));
            if (string.IsNullOrWhiteSpace(dialogXml))
            {
                _logger.Error($"Failed to get diagram xml for the diagram ({diagramName})");
                return;
            }

            if (!string.IsNullOrWhiteSpace(index))
            {
                // index the diagram and remove excess index keys
                var t = new DiagramTokenManipulator(dialogXml);
                dialogXml = t.ReplaceIndexKeys(index);
                // if a title was not specified, index the title
                if (title == null)
                    title = DiagramTokenManipulator.ReplaceIndex(diagramName, index);
            }
            else if (title == null)
                title = diagramName;

            // For example, device "D1" and title "Pump" give "D1 Pump". The title also identifies
            // the window: the search below matches open windows by exact title, so the same
            // diagram, index and device reuse one window.
            if (!string.IsNullOrWhiteSpace(deviceId))
                title = $"{deviceId} {title}";
            var window = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.Title == title);
            if (window is not null)
            {
                window.BringWindowToFront(modal);
                return;
            }

            var viewModel = _subDiagramFunc.Invoke();
            viewModel.Context = this.Context;
            viewModel.DisplayName = title;
            viewModel.DiagramXml = dialogXml;
            viewModel.DeviceId = deviceId;

            // The proxy passes this screen's window to the window manager as owner; when this
            // screen has no view, the proxy's View stays null.
            ViewAwareProxy proxy = new();
            if (View != null)
                proxy.AttachView(Window.GetWindow(View)!);
            if (modal)
                _windowManager.ShowDialog(viewModel, proxy);
            else
                _windowManager.ShowWindow(viewModel, proxy);
        }

        public ProductPluginContext Context => (this.Parent as IHaveProductContext)!.Context;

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
    }

    /// <summary>
    /// Minimal IViewAware that only records an attached view, used to hand an owner window to the
    /// window manager.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ViewAwareProxy : IViewAware
    {
        public void AttachView(UIElement view)
        {
            View = view;
        }         

        public UIElement? View { get; private set; }
    }   
}
