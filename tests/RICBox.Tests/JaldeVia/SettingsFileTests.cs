/*
 * SettingsFile.Open reads header lines only up to the first blank line, so the later "Part#: P2"
 * is ignored, and the space after B is trimmed. The text in parentheses becomes SemanticVersion
 * with any "+" suffix dropped, while Version is 1.2.3 for "1.2.3dev" and null for "1.2.3-beta".
 */
using JaldeVia.Core.IO;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class SettingsFileTests
{
    [Theory]
    [InlineData("1.2.3+abc", "1.2.3", "1.2.3")]
    [InlineData("1.2.3dev", "1.2.3dev", "1.2.3")]
    [InlineData("1.2.3-beta", "1.2.3-beta", null)]
    public void Open_reads_the_header_up_to_the_first_blank_line(string version, string semanticVersion, string? parsed)
    {
        var filename = Path.GetTempFileName();
        try
        {
            File.WriteAllText(filename, $"Personality: RAA1234 Settings ({version})\nPart#: P1\nHardware: B \n\nPart#: P2\n");

            var header = SettingsFile.Open(filename).Header;

            Assert.Equal(("RAA1234", "P1", "B", semanticVersion), (header.ProductFamily, header.PartNumber, header.HardwareRevision, header.SemanticVersion));
            Assert.Equal(parsed is null ? null : Version.Parse(parsed), header.Version);
        }
        finally
        {
            File.Delete(filename);
        }
    }
}
