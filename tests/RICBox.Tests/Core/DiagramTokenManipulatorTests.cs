/*
 * DiagramTokenManipulator keeps its template in Xml and returns a new string from each
 * ReplaceIndexKeys call, putting the index into every {x} or {X} of the item attributes except
 * DiagramName.
 */
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

public class DiagramTokenManipulatorTests
{
    const string Template = """
        <XtraSerializer>
          <Items>
            <Item1 DiagramName="Sub{x}" Content="REG{x}.EN">
              <Item2 Tag="CH{X}" />
            </Item1>
          </Items>
        </XtraSerializer>
        """;

    [Fact]
    public void ReplaceIndexKeysFillsEveryItemAttributeButDiagramName()
    {
        var manipulator = new DiagramTokenManipulator(Template);

        var first = manipulator.ReplaceIndexKeys("3");
        var second = manipulator.ReplaceIndexKeys("4");

        Assert.Contains("""DiagramName="Sub{x}" Content="REG3.EN">""", first);
        Assert.Contains("""Tag="CH3" """, first);
        Assert.Contains("""Content="REG4.EN">""", second);
        // Both calls started from the untouched template: the first result holds 3, the second 4,
        // and Xml still equals Template.
        Assert.Equal(Template, manipulator.Xml);
    }

    /// <summary>
    /// The "{x}.{X}" row gives "7.{X}": when a value holds the lower-case token only that one is
    /// replaced, and {X} is used only when no {x} is present.
    /// </summary>
    [Theory]
    [InlineData("REG{x}", "REG7")]
    [InlineData("REG{X}", "REG7")]
    [InlineData("{x}.{X}", "7.{X}")]
    [InlineData("REG", "REG")]
    public void ReplaceIndexPrefersLowerCase(string value, string expected)
    {
        Assert.Equal(expected, DiagramTokenManipulator.ReplaceIndex(value, "7"));
    }
}
