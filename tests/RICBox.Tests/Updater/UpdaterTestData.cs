using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Rbpac.Packaging;
using Rbpac.Packaging.Crypto;
using RICBox.Updater.Common.Database;
using Semver;

namespace RICBox.Tests.Updater;

/// <summary>
/// A temp folder per test with its own package database, plus signed packages made with PackageWriter and PackageSigner.
/// </summary>
public abstract class UpdaterTestData : IDisposable
{
    protected readonly string Dir = Directory.CreateTempSubdirectory("ricbox-updater").FullName;
    protected readonly PrivateKeyProvider PrivateKey;
    protected readonly byte[] PublicKey;

    protected UpdaterTestData()
    {
        var key = new Ed25519PrivateKeyParameters(new SecureRandom());
        PrivateKey = new PrivateKeyProvider(key.GetEncoded());
        PublicKey = key.GeneratePublicKey().GetEncoded();
    }

    public virtual void Dispose()
    {
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }

    /// <summary> Opens (and migrates, as RICBox does at start) the database file, by default in the temp folder. </summary>
    protected RICBoxDbContext OpenDatabase(string? file = null)
    {
        var options = new DbContextOptionsBuilder<RICBoxDbContext>()
            .UseSqlite($"Data Source={file ?? Path.Combine(Dir, RICBoxDbContextFactory.DatabaseFileName)}");
        var db = new RICBoxDbContext(options.Options);
        db.Database.Migrate();
        return db;
    }

    /// <summary> Packs the content folder (by default one text file) and signs the package with the test's key. </summary>
    protected async Task<string> PackAsync(string id, string version = "1.0.0", string? contentDir = null)
    {
        if (contentDir is null)
        {
            contentDir = Directory.CreateDirectory(Path.Combine(Dir, $"{id}-{version}")).FullName;
            await File.WriteAllTextAsync(Path.Combine(contentDir, "readme.txt"), id);
        }

        var spec = new Rbspec { Metadata = { Id = id, Version = SemVersion.Parse(version, SemVersionStyles.Any) } };
        await spec.AddContentsAsync(contentDir);
        var outDir = Path.Combine(Dir, "out", $"{id}-{version}");
        await new PackageWriter().CreateAsync(spec, contentDir, outDir);
        var path = Path.Combine(outDir, spec.GetRbpkgFilename());
        await new PackageSigner().SignAsync(path, path, PrivateKey);
        return path;
    }
}
