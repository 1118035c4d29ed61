/*
 * FindDiagramXml looks in the named folder below the application's base directory for the diagram
 * that fits the product. It tries "<name>+<part>+<revision>.xml" first, then
 * "<name>+<part>+any.xml", and then "<name>.xml", which may lie in a subfolder. Each file holds
 * its own relative path as text, so the returned string shows which file was picked.
 */
using JaldeVia.Core.Plugins;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class DiagramResolverTests
{
    [Fact]
    public void FindDiagramXml_prefers_part_and_revision_then_part_then_generic()
    {
        // A unique folder name keeps test runs from meeting each other's files.
        var folder = "Diagrams-" + Guid.NewGuid().ToString("N");
        var dir = Path.Combine(AppContext.BaseDirectory, folder);
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        try
        {
            var files = new[] { "main+P1+B.xml", "main+P1+any.xml", Path.Combine("sub", "main.xml") };
            foreach (var file in files)
                File.WriteAllText(Path.Combine(dir, file), file);
            var resolver = new DiagramResolver(typeof(DiagramResolverTests).Assembly);
            string? Find(string? part, string? revision) => resolver.FindDiagramXml(new ProductPluginConfig("F", part, revision), "main", folder);

            // Trace: part P2 and no part both fall back to the generic file, P1 with revision C
            // gets the part's "any" file, and P1 with B gets the exact file. Deleting the winner
            // each time walks down the same order until nothing is left and null comes back.
            Assert.Equal(files[2], Find("P2", "B"));
            Assert.Equal(files[2], Find(null, null));
            Assert.Equal(files[1], Find("P1", "C"));
            Assert.Equal(files[0], Find("P1", "B"));
            File.Delete(Path.Combine(dir, files[0]));
            Assert.Equal(files[1], Find("P1", "B"));
            File.Delete(Path.Combine(dir, files[1]));
            Assert.Equal(files[2], Find("P1", "B"));
            File.Delete(Path.Combine(dir, files[2]));
            Assert.Null(Find("P1", "B"));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void FindDiagramXml_returns_null_without_the_diagram_folder()
    {
        var resolver = new DiagramResolver(typeof(DiagramResolverTests).Assembly);

        // A missing folder gives null rather than an exception.
        Assert.Null(resolver.FindDiagramXml(new ProductPluginConfig("F", "P1", "B"), "main", "Diagrams-missing"));
    }
}
