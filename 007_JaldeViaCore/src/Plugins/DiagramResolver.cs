/*
 * Finds a diagram XML file for a product configuration in a folder beside a given assembly and
 * returns its text, or null. File names encode the diagram name, part number and hardware revision
 * as name+part+revision.xml, with any standing in for a blank value. FindDiagramXml builds that
 * name and searches every .xml file under the folder for the most specific match. It then falls
 * back to broader names before reading the chosen file as UTF-8.
 */
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Text;

namespace JaldeVia.Core.Plugins
{
  public class DiagramResolver
  {
    public const string MainDiagramName = "main";
    public const string DiagramFolderName = "Diagrams";

    private readonly Assembly _assembly;
    private readonly IFileSystem _fileSystem;

    public DiagramResolver(Assembly assembly, IFileSystem fileSystem = null)
    {
      _assembly = assembly;
      // Without a supplied IFileSystem the real disk is used; passing one makes every lookup run
      // against that implementation instead.
      _fileSystem = fileSystem ?? new FileSystem();
    }

    /// <summary>
    /// Example: part P100 with a blank revision gives main+P100+any.xml, and a blank or
    /// whitespace-only part and revision give main+any+any.xml.
    /// </summary>
    internal static string BuildDiagramFilename(ProductPluginConfig config, string diagramName = MainDiagramName)
    {
      var sb = new StringBuilder();
      sb.Append(diagramName);

      if (!string.IsNullOrWhiteSpace(config.PartNumber))
      {
        sb.Append('+');
        sb.Append(config.PartNumber);
      }
      else
      {
        sb.Append("+any");
      }

      if (!string.IsNullOrWhiteSpace(config.HardwareRevision))
      {
        sb.Append('+');
        sb.Append(config.HardwareRevision);
      }
      else
      {
        sb.Append("+any");
      }

      sb.Append(".xml");

      return sb.ToString();
    }

    private class DiagramKey
    {
      /// <summary>
      /// Splits the built name on '+' into three fields and strips the four characters of .xml from
      /// the last, so main+P100+any.xml yields DiagramName main, PartNumber P100 and
      /// HardwareRevision any.
      /// </summary>
      public DiagramKey(ProductPluginConfig config, string diagramName = MainDiagramName)
      {
        EmbeddedFilename = BuildDiagramFilename(config, diagramName);

        var fields = EmbeddedFilename.Split("+");
        DiagramName = fields[0];
        PartNumber = fields[1];

        var lastPortion = fields[2];
        HardwareRevision = lastPortion.Substring(0, lastPortion.Length - 4);
      }

      public string EmbeddedFilename { get; }
      public string DiagramName { get; }
      public string PartNumber { get; }
      public string HardwareRevision { get; }
    }

    /// <summary>
    /// Try to find the specified diagram first in diagram-specific folder,
    /// then embedded
    /// </summary>
    public string FindDiagramXml(
        ProductPluginConfig config,
        string diagramName = MainDiagramName,
        string diagramFolderName = DiagramFolderName)
    {
      string? filename = null;
      var key = new DiagramKey(config, diagramName);
      var assemblyDir = _fileSystem.Path.GetDirectoryName(_assembly.Location);
      var dir = _fileSystem.Path.Combine(assemblyDir, diagramFolderName);
      var separator = _fileSystem.Path.DirectorySeparatorChar;
      // Searches every subfolder under the folder next to the assembly; a missing folder holds no
      // diagram, so the lookup returns null.
      var allDiagramFilenames = !_fileSystem.Directory.Exists(dir) ? Enumerable.Empty<string>() : _fileSystem.Directory
          .EnumerateFiles(dir, "*.xml", SearchOption.AllDirectories);

      // With neither value set, only the generic names diagramName.xml or diagramName+any+any.xml
      // are accepted.
      if (key.PartNumber == "any" && key.HardwareRevision == "any")
      {
        // Matching uses the directory separator before the name, so only whole file names match.
        filename = allDiagramFilenames
            .FirstOrDefault(n => n.EndsWith(separator + diagramName + ".xml")
            || n.EndsWith(separator + diagramName + "+any+any.xml"));
      }
      else
      {
        // Each step takes the first match in enumeration order, so identical names in different
        // subfolders resolve to whichever the file system lists first.
        filename = allDiagramFilenames.FirstOrDefault(n => n.EndsWith(separator + key.EmbeddedFilename)); // most specific
        if (string.IsNullOrWhiteSpace(filename)) // less specific
        {
          // With part P100 and revision B, main+P100+B.xml is tried first, then main+P100+any.xml
          // here, then the generic names.
          filename = allDiagramFilenames.FirstOrDefault(n => n.EndsWith($"{separator}{key.DiagramName}+{key.PartNumber}+any.xml"));
          if (string.IsNullOrWhiteSpace(filename)) // least specific
          {
            filename = allDiagramFilenames.FirstOrDefault(n => n.EndsWith(separator + diagramName + ".xml")
                || n.EndsWith(separator + diagramName + "+any+any.xml"));
          }
        }
      }

      return GetDiagramFromFileOrEmbeddedResource(filename);
    }

    private string GetDiagramFromFileOrEmbeddedResource(string? filename)
    {
      // A null or blank name, or a file that no longer exists after enumeration, gives null rather
      // than an exception.
      if (string.IsNullOrWhiteSpace(filename))
        return null;
      if (!_fileSystem.File.Exists(filename))
        return null;

      using (var stream = _fileSystem.FileStream.Create(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
      using (var sr = new StreamReader(stream, Encoding.UTF8))
        return sr.ReadToEnd();
    }
  }
}
