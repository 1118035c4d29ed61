// Stand-in for the diagram library's viewer control: a scrollable, zoomable page (DiagramRoot)
// that loads the saved diagram XML (XtraSerializer format) into items of the registered types,
// attaches them, raises DocumentLoaded, and fits or zooms the drawing. No editing, selection,
// grid or rulers: the Show* switches are kept but draw nothing.
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using DevExpress.Diagram.Core;

namespace DevExpress.Xpf.Diagram;

public class DiagramControl : Control, IDiagramControl
{
    private readonly ScrollViewer _scrollViewer = new()
    {
        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
    };
    private DiagramRoot _root = null!;
    private bool _fitPending;

    public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(nameof(ZoomFactor), typeof(double), typeof(DiagramControl),
        new FrameworkPropertyMetadata(1.0, (d, e) => ((DiagramControl)d).ApplyZoom(),
            (d, v) => Math.Clamp((double)v, ((DiagramControl)d).MinZoomFactor, Math.Max(((DiagramControl)d).MinZoomFactor, ((DiagramControl)d).MaxZoomFactor))));

    public static readonly DependencyProperty MinZoomFactorProperty = DependencyProperty.Register(nameof(MinZoomFactor), typeof(double), typeof(DiagramControl),
        new FrameworkPropertyMetadata(0.1, (d, e) => d.CoerceValue(ZoomFactorProperty)));

    public static readonly DependencyProperty MaxZoomFactorProperty = DependencyProperty.Register(nameof(MaxZoomFactor), typeof(double), typeof(DiagramControl),
        new FrameworkPropertyMetadata(5.0, (d, e) => d.CoerceValue(ZoomFactorProperty)));

    public DiagramControl()
    {
        Controller = new DiagramController(this);
        AddVisualChild(_scrollViewer);
        NewDocument();
        // A fit asked for before the control had a size runs once it has one.
        SizeChanged += (_, _) =>
        {
            if (_fitPending)
                FitToDrawing();
        };
    }

    /// <summary>
    /// Maps an XML ItemKind (the class name) to the item type; registering again is harmless.
    /// </summary>
    public static DiagramItemTypeRegistrator ItemTypeRegistrator { get; } = new();

    public event EventHandler<DiagramDocumentLoadedEventArgs>? DocumentLoaded;

    public DiagramController Controller { get; }

    public DiagramItemCollection Items => _root.Items;

    internal DiagramRoot Root => _root;

    internal event EventHandler? RootChanged;

    public bool ShowGrid { get; set; }

    public bool ShowRulers { get; set; }

    public bool ShowPageBreaks { get; set; }

    public bool ShowSelectionRectangle { get; set; }

    public double ZoomFactor
    {
        get => (double)GetValue(ZoomFactorProperty);
        set => SetValue(ZoomFactorProperty, value);
    }

    public double MinZoomFactor
    {
        get => (double)GetValue(MinZoomFactorProperty);
        set => SetValue(MinZoomFactorProperty, value);
    }

    public double MaxZoomFactor
    {
        get => (double)GetValue(MaxZoomFactorProperty);
        set => SetValue(MaxZoomFactorProperty, value);
    }

    protected virtual DiagramRoot CreateRootItem() => new(this);

    /// <summary>
    /// Detaches every item and starts an empty page with a new root.
    /// </summary>
    public void NewDocument()
    {
        _root?.Detach();
        _root = CreateRootItem();
        _scrollViewer.Content = _root;
        ApplyZoom();
        _root.Attach(this);
        RootChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Reads XtraSerializer/Items/Item1 as the root: its attributes set the root's properties and
    /// its nested items become the page's items. Raises DocumentLoaded when all are attached.
    /// </summary>
    public void LoadDocument(Stream stream)
    {
        var rootElement = XDocument.Load(stream).Root?.Element("Items")?.Elements().FirstOrDefault()
            ?? throw new InvalidDataException("The diagram XML has no root item.");
        NewDocument();
        DiagramXmlReader.Read(_root, rootElement);
        DocumentLoaded?.Invoke(this, new DiagramDocumentLoadedEventArgs());
    }

    public void ZoomIn() => ZoomFactor *= 1.25;

    public void ZoomOut() => ZoomFactor /= 1.25;

    /// <summary>
    /// Zooms so the page from its origin to the far corner of the items fills the view.
    /// </summary>
    public void FitToDrawing()
    {
        var bounds = Controller.ItemsBounds;
        _fitPending = ActualWidth <= 0 || ActualHeight <= 0 || bounds.Right <= 0 || bounds.Bottom <= 0;
        if (_fitPending)
            return;
        var padding = _root.Padding;
        ZoomFactor = Math.Min(ActualWidth / (bounds.Right + padding.Left + padding.Right), ActualHeight / (bounds.Bottom + padding.Top + padding.Bottom));
        _scrollViewer.ScrollToHome();
    }

    internal void ScrollTo(double fractionX, double fractionY)
    {
        _scrollViewer.ScrollToHorizontalOffset(fractionX * _scrollViewer.ExtentWidth - _scrollViewer.ViewportWidth / 2);
        _scrollViewer.ScrollToVerticalOffset(fractionY * _scrollViewer.ExtentHeight - _scrollViewer.ViewportHeight / 2);
    }

    private void ApplyZoom()
    {
        if (_root is not null)
            _root.LayoutTransform = new ScaleTransform(ZoomFactor, ZoomFactor);
    }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => _scrollViewer;

    protected override Size MeasureOverride(Size constraint)
    {
        _scrollViewer.Measure(constraint);
        return _scrollViewer.DesiredSize;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        _scrollViewer.Arrange(new Rect(arrangeBounds));
        return arrangeBounds;
    }
}

public class DiagramDocumentLoadedEventArgs : EventArgs
{
}

public class DiagramController
{
    private readonly DiagramControl _diagram;

    internal DiagramController(DiagramControl diagram) => _diagram = diagram;

    /// <summary>
    /// The page area the top-level items (not connectors) cover; empty (0,0,0,0) with no items.
    /// </summary>
    public Rect ItemsBounds
    {
        get
        {
            var bounds = Rect.Empty;
            foreach (var item in _diagram.Items.Where(i => i is not DiagramConnector))
            {
                var width = item.ActualWidth > 0 || double.IsNaN(item.Width) ? item.ActualWidth : item.Width;
                var height = item.ActualHeight > 0 || double.IsNaN(item.Height) ? item.ActualHeight : item.Height;
                bounds.Union(new Rect(item.Position, new Size(width, height)));
            }
            return bounds.IsEmpty ? new Rect() : bounds;
        }
    }
}

public class DiagramItemTypeRegistrator
{
    private readonly Dictionary<string, Type> _types = [];

    internal DiagramItemTypeRegistrator()
    {
        foreach (var type in new[] { typeof(DiagramShape), typeof(DiagramContentItem), typeof(DiagramContainer), typeof(DiagramList), typeof(DiagramConnector) })
            Register(type);
    }

    public void Register(Type itemType) => _types[itemType.Name] = itemType;

    internal Type? Find(string itemKind) => _types.GetValueOrDefault(itemKind);
}

/// <summary>
/// The XtraSerializer diagram format: an item is an element with ItemKind and one attribute per
/// property (converted from text by the property type's converter; "Size" is "width,height");
/// unknown attributes are skipped. A container's items sit one level down (under Children or
/// Items), in order; a connector's BeginItem/EndItem are 0-based indices among its siblings.
/// </summary>
internal static class DiagramXmlReader
{
    public static void Read(DiagramItem item, XElement element)
    {
        foreach (var attribute in element.Attributes())
            SetProperty(item, attribute.Name.LocalName, attribute.Value);

        if (item is not DiagramContainer container)
            return;

        var children = new List<(DiagramItem Item, XElement Element)>();
        foreach (var childElement in element.Elements().SelectMany(e => e.Elements()).Where(e => e.Attribute("ItemKind") is not null))
        {
            var kind = childElement.Attribute("ItemKind")!.Value;
            var type = DiagramControl.ItemTypeRegistrator.Find(kind) ?? throw new InvalidDataException($"Unknown diagram item kind '{kind}'.");
            var child = (DiagramItem)Activator.CreateInstance(type)!;
            Read(child, childElement);
            children.Add((child, childElement));
        }

        foreach (var (child, childElement) in children)
        {
            if (child is DiagramConnector connector)
            {
                connector.BeginItem = Sibling(children, childElement, "BeginItem");
                connector.EndItem = Sibling(children, childElement, "EndItem");
            }
        }

        // Added last, so each item attaches with its properties, children and connectors in place.
        foreach (var (child, _) in children)
            container.Items.Add(child);
    }

    private static DiagramItem? Sibling(List<(DiagramItem Item, XElement Element)> siblings, XElement element, string attribute) =>
        int.TryParse(element.Attribute(attribute)?.Value, out var index) && index >= 0 && index < siblings.Count ? siblings[index].Item : null;

    private static void SetProperty(DiagramItem item, string name, string value)
    {
        if (name == "Size")
        {
            var size = Size.Parse(value);
            item.Width = size.Width;
            item.Height = size.Height;
            return;
        }

        var property = item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => p.Name == name && p.CanWrite && p.SetMethod!.IsPublic);
        if (property is null || name is "BeginItem" or "EndItem")
            return;

        var type = property.PropertyType;
        var converted = type == typeof(string) || type == typeof(object)
            ? value
            : TypeDescriptor.GetConverter(Nullable.GetUnderlyingType(type) ?? type).ConvertFromInvariantString(value);
        property.SetValue(item, converted);
    }
}
