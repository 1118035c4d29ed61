/*
 * Base for product plugins that need a ProductPluginConfig before use and that answer
 * DiagramXmlRequest events with diagram XML found beside the concrete plugin's assembly. It
 * subscribes to the event aggregator when constructed and unsubscribes when disposed.
 */
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins.Events;
using System;

namespace JaldeVia.Core.Plugins
{
  public abstract class ProductPluginBase : PluginBase,
      IProductPlugin,
      IHandleEvent<DiagramXmlRequest>
  {
    public virtual string DiagramFolderName { get; } = "Diagrams";

    public ProductPluginBase(IEventAgg eventAggregator)
    {
      _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
      eventAggregator.Subscribe(this);
    }

    public virtual void Initialize(ProductPluginConfig config)
    {
      ProductConfiguration = config;
    }

    /// <summary>
    /// Rejects null or non-ProductPluginConfig args, then routes to the typed overload, which
    /// derived classes may override.
    /// </summary>
    public override void Initialize(object args = null)
    {
      ArgumentNullException.ThrowIfNull(args, nameof(args));
      if (args is not ProductPluginConfig)
        throw new ArgumentException("args must be of type ProductPluginConfig");
      Initialize((ProductPluginConfig)args);
    }

    public string? GetDiagramXml(string diagramName = DiagramResolver.MainDiagramName)
    {
      // Uses the derived plugin's assembly, so that plugin's diagram folder is searched;
      // DiagramFolderName lets subclasses choose that folder.
      var resolver = new DiagramResolver(GetType().Assembly);

      var xml = resolver.FindDiagramXml(
          ProductConfiguration,
          diagramName,
          this.DiagramFolderName);

      // A missing diagram is logged but still returned, as null or empty, so callers must check
      // the result.
      if (string.IsNullOrWhiteSpace(xml))
        _logger.Error($"Unable to resolve diagram ({diagramName}) for {ProductConfiguration.PartNumber} with hardware revision {ProductConfiguration.HardwareRevision}");

      return xml;
    }

    public void Handle(DiagramXmlRequest e)
    {
      var xml = GetDiagramXml(e.Name);
      e.Callback.Invoke(xml);
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      _eventAggregator.Unsubscribe(this);
    }

    public ProductPluginConfig ProductConfiguration { get; private set; }
    private readonly IEventAgg _eventAggregator;
    private readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
    private readonly NLog.Logger _pythonLogger = NLog.LogManager.GetLogger("Python");
  }
}
