/*
 * Hosts a run-time diagram whose controllable items are driven by requests from the shared event
 * aggregator. Setting DiagramXml loads or clears the document. Items register under their element
 * name in a name-to-items map, and when a document finishes loading each registered item is given
 * its current state, fetched by name, before the view settings are fixed. UiMediatorRequest events
 * are routed through that map on the UI thread to every item sharing the name. The control
 * subscribes while loaded or when a non-empty DiagramXml arrives, and unsubscribes on unload,
 * clear or plugin unload, which also empties the map and the canvas.
 */
using DevExpress.Xpf.Diagram;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Plugins.Events;
using RICBox.Core;
using RICBox.Core.Events;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Diagrams.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace RICBox.UI.WPF.Diagrams
{
	public class DiagramControlEx : DiagramControl, IHandleEvent<UiMediatorRequest>, IHandleEvent<PluginUnloading<ProductPluginContext, IProductPlugin>>
	{
		/// <summary>
		/// Set by CreateRootItem. The RunMode properties read and write through it and do nothing
		/// while it is null.
		/// </summary>
		private DiagramRootEx _diagramRoot;
		private ControllableElementDispatcher _elementDispatcher = new ControllableElementDispatcher();
		/// <summary>
		/// A HashSet keeps one entry when the same item registers twice, while distinct items may
		/// share a name and all receive its requests.
		/// </summary>
		private readonly Dictionary<string, HashSet<DiagramItem>> _controllableElements = new();

		public DiagramControlEx()
		{
			// Calling any member runs the RICBoxDiagramItems static constructor, so the custom
			// item types are registered before a document using them is loaded.
			RICBoxDiagramItems.Initialize();

			this.Loaded += DiagramControlEx_Loaded;
			this.Unloaded += DiagramControlEx_Unloaded;
			this.DocumentLoaded += DiagramControlEx_DocumentLoaded;
		}

		/// <summary>
		/// Subscribing only while loaded keeps an unloaded control from receiving requests.
		/// </summary>
		private void DiagramControlEx_Loaded(object sender, RoutedEventArgs e)
		{
			EventAggregator.Subscribe(this);
		}

		private void DiagramControlEx_Unloaded(object sender, RoutedEventArgs e)
		{
			EventAggregator.Unsubscribe(this);
		}

		private void DiagramControlEx_DocumentLoaded(object sender, DiagramDocumentLoadedEventArgs e)
		{
			// Each registered item that implements IControllableElement asks for its current state
			// by name and applies it if one comes back. Items with no state keep their loaded
			// look.
			var elementDispatcher = new ControllableElementDispatcher();

			foreach (var (name, elements) in _controllableElements)
			{
				foreach (var element in elements.OfType<IControllableElement>())
				{
					var elementName = Tools.Helpers.GetElementName(this, element);

					var state = GetStateFromPython(elementName);
					if (state != null && element != null && element is FrameworkElement visualElement)
					{
						elementDispatcher.Mutate(visualElement, state); // Update initial state
					}
				}
			}

			// Overriden view settings
			this.ShowGrid = false;
			this.ShowRulers = false;
			this.ShowPageBreaks = false;
			this.ShowSelectionRectangle = false;
			this.ZoomFactor = 1;
			this.MinZoomFactor = 0.3;
			this.MaxZoomFactor = 2.5;
			// Called last, so the fit is applied over the zoom settings above.
			this.FitToDrawing();
		}

		protected override DiagramRoot CreateRootItem()
		{
			_diagramRoot = new DiagramRootEx(this);
			return _diagramRoot;
		}

		/// <summary>
		/// Requests may arrive off the UI thread. The name is looked up and elements are touched
		/// only inside the dispatcher callback, on the thread that registers them.
		/// </summary>
		public void Handle(UiMediatorRequest e)
		{
			this.Dispatcher.InvokeAsync(() =>
			{
				// A name with no registered items is ignored. Otherwise every item under the name
				// gets the same Kind and Value.
				if (_controllableElements.TryGetValue(e.Name, out var element))
				{
					foreach (var visualElement in element)
					{
						_elementDispatcher.Dispatch(visualElement, e.Kind, e.Value);
					}
				}
			});
		}

		public void Handle(PluginUnloading<ProductPluginContext, IProductPlugin> e)
		{
			RICBoxCleanUp();
		}

		/// <summary>
		/// The callback stores the reply in a local, and the method returns whatever was stored
		/// when Publish returns. A state is seen only if a handler invokes the callback
		/// synchronously; otherwise the result is null.
		/// </summary>
		private UiState? GetStateFromPython(string elementName)
		{
			UiState? state = null;

			EventAggregator.Publish(new UiStateRequest()
			{
				Name = elementName,
				Callback = (s) =>
				{
					state = s;
				}
			});

			return state;
		}

		internal void RegisterControllableElement(IControllableElement element)
		{
			ArgumentNullException.ThrowIfNull(element);

			var elementName = Helpers.GetElementName(this, element);

			// Items that are not DiagramItems are not recorded. The name computed here becomes the
			// key, so two items both named X end up in one set under X.
			if (element is DiagramItem visualElement)
			{
				if (_controllableElements.TryGetValue(elementName, out var elements))
					elements.Add(visualElement);
				else
					_controllableElements[elementName] = [visualElement];
			}
		}

		internal void UnregisterControllableElement(IControllableElement element)
		{
			ArgumentNullException.ThrowIfNull(element);

			// The name it was registered under, which a later name change does not alter.
			var elementName = _controllableElements.FirstOrDefault(x => x.Value.Contains(element as DiagramItem)).Key ?? string.Empty;

			// If no set holds the item, the lookup yields a null key, which is replaced by the
			// empty string. Nothing is removed then, unless an entry under that name contains the
			// item.
			if (element is DiagramItem visualElement &&
				_controllableElements.TryGetValue(elementName, out var elements) &&
				elements != null && elements.Contains(visualElement))
			{
				elements.Remove(visualElement);

				// Drops the name once its last item is gone, so the map never keeps empty sets.
				if (elements.Count == 0)
				{
					_controllableElements.Remove(elementName);
				}
			}
		}

		public void RICBoxCleanUp()
		{
			// Invoke blocks until the UI thread has cleared the items. The map is then cleared and
			// the control unsubscribed on the calling thread.
			this.Dispatcher.Invoke(() =>
			{
				Items.Clear();
			});

			_controllableElements.Clear();
			EventAggregator.Unsubscribe(this);
		}

		private void LoadDiagramFromXml(string xml)
		{
			if (string.IsNullOrWhiteSpace(xml))
				return;

			try
			{
				using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml));
				stream.Seek(0, SeekOrigin.Begin);
				LoadDocument(stream);
			}
			catch (Exception ex)
			{
				// Any load failure is caught here. The document is replaced by a blank one showing
				// a red rectangle at the origin with the exception message and stack trace.
				NewDocument();

				// Visualize an error box on the canvas
				var errorBox = new DiagramShape()
				{
					Shape = DevExpress.Diagram.Core.BasicShapes.Rectangle,
					Position = new Point(0, 0),
					Padding = new Thickness(5),
					Background = Brushes.Red,
					Content = ex.Message + Environment.NewLine + ex.StackTrace
				};

				Items.Add(errorBox);
			}
		}

		private void ClearDiagram()
		{
			// Cleanup also unsubscribes, so no requests arrive until a non-empty DiagramXml
			// subscribes the control again.
			RICBoxCleanUp();
			NewDocument();
		}

		/// <summary>
		/// Every instance shares the one aggregator from EventAgg.Current.
		/// </summary>
		public static IEventAgg EventAggregator => EventAgg.Current;

		public string RunModeProductFamily
		{
			get => _diagramRoot?.RunModeProductFamily;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModeProductFamily = value;
			}
		}

		public string RunModePartNumber
		{
			get => _diagramRoot?.RunModePartNumber;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModePartNumber = value;
			}
		}

		public string RunModeHardwareRevision
		{
			get => _diagramRoot?.RunModeHardwareRevision;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModeHardwareRevision = value;
			}
		}

		public string RunModePluginFilename
		{
			get => _diagramRoot?.RunModePluginFilename;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModePluginFilename = value;
			}
		}

		public string RunModeVenvPath
		{
			get => _diagramRoot?.RunModeVenvPath;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModeVenvPath = value;
			}
		}

		/// <summary>
		/// Binds two-way by default. Each change goes through OnDiagramXmlChanged.
		/// </summary>
		public string DiagramXml
		{
			get => (string)GetValue(DiagramXmlProperty);
			set => SetValue(DiagramXmlProperty, value);
		}

		// Dependency Property
		public static readonly DependencyProperty DiagramXmlProperty =
		  DependencyProperty.Register(nameof(DiagramXml),
									  typeof(string),
									  typeof(DiagramControlEx),
									  new FrameworkPropertyMetadata(
										  defaultValue: null,
										  flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
										  propertyChangedCallback: OnDiagramXmlChanged));

		// PropertyChangedCallback
		private static void OnDiagramXmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is DiagramControlEx control)
			{
				string xml = e.NewValue as string;

				// Null or whitespace clears the diagram, which also unsubscribes the control and
				// empties the name map.
				if (string.IsNullOrWhiteSpace(xml))
				{
					control.ClearDiagram();
					return;
				}

				// Clearing unsubscribed it; a loaded control takes requests for the new diagram again.
				if (control.IsLoaded)
					EventAggregator.Subscribe(control);

				control.LoadDiagramFromXml(xml);
			}
		}
	}
}
