// Stand-in for the diagram library's core types: item interfaces, the shape descriptions the
// project uses (three basic shapes, the plain container) and the toolbox stencil registry, which
// only the designer reads.
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Diagram.Core;

public interface IDiagramItem
{
}

public interface IDiagramControl
{
}

public interface IDiagramConnector : IDiagramItem
{
}

/// <summary>
/// A named outline; XML names it by its Id, e.g. "BasicShapes.Ellipse" (or just "Ellipse").
/// </summary>
[TypeConverter(typeof(ShapeDescriptionConverter))]
public class ShapeDescription
{
    private readonly Func<Rect, Geometry> _getGeometry;

    public ShapeDescription(string id, Func<Rect, Geometry> getGeometry)
    {
        Id = id;
        _getGeometry = getGeometry;
    }

    public string Id { get; }

    public Geometry GetGeometry(Rect bounds) => _getGeometry(bounds);

    public static ShapeDescription? FromId(string id) =>
        new[] { BasicShapes.Rectangle, BasicShapes.Ellipse, BasicShapes.Triangle, StandardContainers.Plain }
            .FirstOrDefault(s => s.Id == id || s.Id.EndsWith("." + id, StringComparison.Ordinal));

    public override string ToString() => Id;
}

public class ShapeDescriptionConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType) => sourceType == typeof(string);

    public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) =>
        ShapeDescription.FromId((string)value) ?? throw new FormatException($"Unknown shape '{value}'.");
}

public static class BasicShapes
{
    public static ShapeDescription Rectangle { get; } = new("BasicShapes.Rectangle", r => new RectangleGeometry(r));
    public static ShapeDescription Ellipse { get; } = new("BasicShapes.Ellipse", r => new EllipseGeometry(r));
    public static ShapeDescription Triangle { get; } = new("BasicShapes.Triangle", r => new PathGeometry(
    [
        new PathFigure(new Point(r.Left + r.Width / 2, r.Top),
            [new LineSegment(r.BottomRight, true), new LineSegment(r.BottomLeft, true)], closed: true)
    ]));
}

public static class StandardContainers
{
    public static ShapeDescription Plain { get; } = new("StandardContainers.Plain", r => new RectangleGeometry(r));
}

public abstract class ItemTool
{
    protected ItemTool(string id, Func<string> getName)
    {
    }
}

public class FactoryItemTool : ItemTool
{
    public FactoryItemTool(string id, Func<string> getName, Func<IDiagramControl, IDiagramItem> createItem, Size? defaultItemSize = null)
        : base(id, getName)
    {
    }
}

public class DiagramStencil
{
    private readonly List<ItemTool> _tools = [];

    public DiagramStencil(string id, string name)
    {
        Id = id;
    }

    public string Id { get; }

    public void RegisterTool(ItemTool tool) => _tools.Add(tool);
}

public static class DiagramToolboxRegistrator
{
    private static readonly Dictionary<string, DiagramStencil> _stencils = [];

    public static void RegisterStencil(DiagramStencil stencil) => _stencils[stencil.Id] = stencil;

    public static DiagramStencil? GetStencil(string id) => _stencils.GetValueOrDefault(id);
}
