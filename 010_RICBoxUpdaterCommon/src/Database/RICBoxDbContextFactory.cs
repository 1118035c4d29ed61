using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using JaldeVia.Core.IO;

namespace RICBox.Updater.Common.Database;

/// <summary>
/// RICBox and the updater share one SQLite file in the RICBox data folder. Also the design-time
/// factory that the EF tools use to build the migrations.
/// </summary>
public class RICBoxDbContextFactory : IDesignTimeDbContextFactory<RICBoxDbContext>
{
    public const string DatabaseFileName = "ricbox.db";

    public static void ConfigureDatabase(DbContextOptionsBuilder options)
    {
        DefaultPaths.FileSystem.Directory.CreateDirectory(DefaultPaths.RICBoxDataPath);
        options.UseSqlite($"Data Source={DefaultPaths.FileSystem.Path.Combine(DefaultPaths.RICBoxDataPath, DatabaseFileName)}");
    }

    public RICBoxDbContext CreateDbContext(string[] args)
    {
        var options = new DbContextOptionsBuilder<RICBoxDbContext>();
        ConfigureDatabase(options);
        return new RICBoxDbContext(options.Options);
    }
}
