/*
 * Models a package spec: metadata plus the content files with their hashes, serialized as JSON by
 * Newtonsoft with property-level converters, and derives the .rbspec and .rbpkg file names from
 * the package Id.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Rbpac.Packaging.Converters;
using Semver;

namespace Rbpac.Packaging;

public class Rbspec
{
    public static readonly string SpecFileExtension = ".rbspec";
    public static readonly string PackageFileExtension = ".rbpkg";
    public static readonly string ReadmeFilename = "readme.md";

    public string GetRbspecFilename()
    {
        return GetRbspecFilename(Metadata.Id);
    }

    /// <summary>
    /// Whitespace-only Ids are rejected too; Id "foo" gives "foo.rbspec".
    /// </summary>
    public static string GetRbspecFilename(string id)
    {
        if (string.IsNullOrWhiteSpace(id)) {
            throw new RbpkgException("package id is empty");
        }
        
        return id + SpecFileExtension;
    }
    
    /// <summary>
    /// Same Id rule as GetRbspecFilename; Id "foo" gives "foo.rbpkg".
    /// </summary>
    public string GetRbpkgFilename()
    {
        if (string.IsNullOrWhiteSpace(Metadata.Id)) {
            throw new RbpkgException("package id is empty");
        }
        
        return Metadata.Id + PackageFileExtension;
    }
    
    /// <summary>
    /// Metadata and Contents start non-null, so a fresh spec can be filled directly, e.g. by
    /// AddContentsAsync.
    /// </summary>
    public MetadataContent Metadata { get; set; } = new();

    public List<File> Contents { get; set; } = new();
    
    public record MetadataContent
    {
        public string Id { get; set; } = string.Empty;

        [JsonConverter(typeof(SemVersionConverter))]
        public SemVersion Version { get; set; } = new(0);

        [JsonConverter(typeof(StringEnumConverter))]
        public Architecture Architecture { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        public PackageType Type { get; set; }

        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string Copyright { get; set; } = string.Empty;
        [JsonConverter(typeof(TagConverter))]
        public string[] Tags { get; set; } = Array.Empty<string>();
        public List<Dependency> Dependencies { get; set; } = new();
    }

    /// <summary>
    /// Filename is relative to the content path; Hash is compared case-insensitively with the
    /// file's computed hash when packaging.
    /// </summary>
    public record File(string Filename, string Hash);
    
    public record Dependency(
        string Id,
        string VersionRange,
        Architecture Architecture
    );
}
