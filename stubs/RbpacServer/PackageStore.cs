// Stand-in for the package server's storage: each published package is kept as
// <id>.<version>.<arch>.rbpkg in the folder given on the command line (an .unlisted file beside it
// marks it unlisted) and its rbspec is read with Rbpac.Packaging's PackageReader.
using Rbpac.Packaging;
using Rbpac.Protocol.Models;
using Semver;

namespace RbpacServer;

/// <summary>
/// Every call rereads each .rbpkg in the folder, so a file added or deleted by hand shows at once.
/// An entry counts as listed unless a same-named .unlisted file sits beside it, and its publish
/// date is the file's last write time. Lookups match the id case-insensitively and the version by
/// exact SemVer equality, so a version string that does not parse finds nothing.
/// </summary>
public class PackageStore
{
    private readonly string _folder;
    private readonly PackageReader _reader = new();

    private record Entry(Rbspec.MetadataContent Metadata, string Path, bool HasReadme, bool Listed, DateTime Published);

    public PackageStore(string folder)
    {
        _folder = Directory.CreateDirectory(folder).FullName;
    }

    public async Task<SearchResponse> SearchAsync(string? query, int skip, int take, bool prerelease, Architecture? architecture)
    {
        var packages = (await LoadAsync())
            .Where(e => e.Listed && (prerelease || !e.Metadata.Version.IsPrerelease))
            .Where(e => architecture == null || e.Metadata.Architecture == architecture)
            .Where(e => string.IsNullOrEmpty(query) || Matches(e.Metadata, query))
            .GroupBy(e => e.Metadata.Id, StringComparer.OrdinalIgnoreCase)
            .Select(g => g.OrderByDescending(e => e.Metadata.Version, SemVersion.PrecedenceComparer).ToList())
            .OrderBy(versions => versions[0].Metadata.Id, StringComparer.OrdinalIgnoreCase)
            .ToList();

        return new SearchResponse
        {
            TotalHits = packages.Count,
            Data = packages.Skip(skip).Take(take).Select(versions => new SearchResult
            {
                Id = versions[0].Metadata.Id,
                Version = versions[0].Metadata.Version,
                Architecture = versions[0].Metadata.Architecture,
                Description = versions[0].Metadata.Description,
                Title = versions[0].Metadata.Title,
                DatePublished = versions[0].Published,
                Tags = versions[0].Metadata.Tags,
                Versions = versions.Select(e => new SearchVersionResult
                {
                    Version = e.Metadata.Version,
                    Architecture = e.Metadata.Architecture,
                    Dependencies = Dependencies(e.Metadata)
                }).ToList(),
                Dependencies = Dependencies(versions[0].Metadata)
            }).ToList()
        };
    }

    public async Task<VersionsResponse> VersionsAsync(string id, bool prerelease, Architecture? architecture)
    {
        var versions = (await LoadAsync())
            .Where(e => e.Listed && e.Metadata.Id.Equals(id, StringComparison.OrdinalIgnoreCase))
            .Where(e => (prerelease || !e.Metadata.Version.IsPrerelease) && (architecture == null || e.Metadata.Architecture == architecture))
            .OrderByDescending(e => e.Metadata.Version, SemVersion.PrecedenceComparer)
            .Select(e => new VersionResult { Version = e.Metadata.Version, Architecture = e.Metadata.Architecture })
            .ToList();
        return new VersionsResponse { TotalHits = versions.Count, Data = versions };
    }

    public async Task<MetadataResponse> MetadataAsync(string id, string version, Architecture architecture)
    {
        var data = new List<MetadataResult>();
        if (await FindAsync(id, version, architecture) is { } e) {
            data.Add(new MetadataResult
            {
                Id = e.Metadata.Id,
                Version = e.Metadata.Version,
                Architecture = e.Metadata.Architecture,
                Type = e.Metadata.Type,
                Description = e.Metadata.Description,
                Title = e.Metadata.Title,
                DatePublished = e.Published,
                Dependencies = Dependencies(e.Metadata),
                Tags = e.Metadata.Tags,
                HasReadme = e.HasReadme,
                IsPrerelease = e.Metadata.Version.IsPrerelease,
                Listed = e.Listed
            });
        }
        return new MetadataResponse { TotalHits = data.Count, Data = data };
    }

    public async Task<DependentsResponse> DependentsAsync(string id)
    {
        var dependents = (await LoadAsync())
            .Where(e => e.Metadata.Dependencies.Any(d => d.Id.Equals(id, StringComparison.OrdinalIgnoreCase)))
            .Select(e => e.Metadata.Id)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Select(dependent => new PackageDependent { Id = dependent })
            .ToList();
        return new DependentsResponse { TotalHits = dependents.Count, Data = dependents };
    }

    /// <summary>
    /// The package's path, or null if there is no such package.
    /// </summary>
    public async Task<string?> OpenPackageAsync(string id, string version, Architecture architecture)
    {
        return (await FindAsync(id, version, architecture))?.Path;
    }

    public async Task<Stream?> ReadEntryAsync(string id, string version, Architecture architecture, bool readme)
    {
        if (await FindAsync(id, version, architecture) is not { } e) {
            return null;
        }
        await using var package = File.OpenRead(e.Path);
        return readme
            ? await _reader.GetReadmeStreamAsync(package, default)
            : await _reader.GetRbspecStreamAsync(package, default);
    }

    /// <summary>
    /// Takes id, version and architecture from the uploaded package's rbspec; a body that is no
    /// package gives 400, an already published version 409.
    /// </summary>
    public async Task<IResult> PublishAsync(Stream body)
    {
        var package = new MemoryStream();
        await body.CopyToAsync(package);
        Rbspec spec;
        try {
            await using var specStream = await _reader.GetRbspecStreamAsync(package, default)
                                         ?? throw new RbpkgException("package holds no rbspec");
            spec = await new RbspecSerializer().ReadAsync(specStream);
        } catch (Exception ex) when (ex is InvalidDataException or RbpkgException or RbspecException) {
            return Results.BadRequest(ex.Message);
        }

        var metadata = spec.Metadata;
        if (await FindAsync(metadata.Id, metadata.Version.ToString(), metadata.Architecture) != null) {
            return Results.Conflict();
        }
        await File.WriteAllBytesAsync(Path.Combine(_folder, $"{metadata.Id}.{metadata.Version}.{metadata.Architecture}{Rbspec.PackageFileExtension}"), package.ToArray());
        return Results.Ok();
    }

    public async Task<bool> DeleteAsync(string id, string version, Architecture architecture)
    {
        if (await FindAsync(id, version, architecture) is not { } e) {
            return false;
        }
        File.Delete(e.Path);
        File.Delete(e.Path + ".unlisted");
        return true;
    }

    public async Task<bool> SetListedAsync(string id, string version, Architecture architecture, bool listed)
    {
        if (await FindAsync(id, version, architecture) is not { } e) {
            return false;
        }
        if (listed) {
            File.Delete(e.Path + ".unlisted");
        } else {
            await File.WriteAllTextAsync(e.Path + ".unlisted", string.Empty);
        }
        return true;
    }

    private async Task<Entry?> FindAsync(string id, string version, Architecture architecture)
    {
        if (!SemVersion.TryParse(version, SemVersionStyles.Any, out var semVersion)) {
            return null;
        }
        return (await LoadAsync()).FirstOrDefault(e => e.Metadata.Id.Equals(id, StringComparison.OrdinalIgnoreCase)
                                                       && e.Metadata.Version.Equals(semVersion)
                                                       && e.Metadata.Architecture == architecture);
    }

    private async Task<List<Entry>> LoadAsync()
    {
        var entries = new List<Entry>();
        foreach (var path in Directory.EnumerateFiles(_folder, "*" + Rbspec.PackageFileExtension)) {
            var spec = await _reader.GetRbspecAsync(path, default);
            await using var package = File.OpenRead(path);
            await using var readme = await _reader.GetReadmeStreamAsync(package, default);
            entries.Add(new Entry(spec.Metadata, path, readme != null, !File.Exists(path + ".unlisted"),
                File.GetLastWriteTimeUtc(path)));
        }
        return entries;
    }

    private static bool Matches(Rbspec.MetadataContent metadata, string query)
    {
        return new[] { metadata.Id, metadata.Title, metadata.Description }.Concat(metadata.Tags)
            .Any(text => text.Contains(query, StringComparison.OrdinalIgnoreCase));
    }

    private static List<DependencyResult> Dependencies(Rbspec.MetadataContent metadata)
    {
        return metadata.Dependencies
            .Select(d => new DependencyResult { Id = d.Id, VersionRange = d.VersionRange, Architecture = d.Architecture })
            .ToList();
    }
}
