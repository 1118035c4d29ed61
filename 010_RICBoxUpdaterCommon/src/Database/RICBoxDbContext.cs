/*
 * EF Core context for the Packages table: keyed on Id plus Architecture, with Version written as
 * its string form and read back with SemVersion.Parse accepting any style.
 */
using Microsoft.EntityFrameworkCore;
using RICBox.Updater.Common.Database.Entities;
using Semver;

namespace RICBox.Updater.Common.Database;

public class RICBoxDbContext : DbContext
{
    public DbSet<Package> Packages { get; set; }

    public RICBoxDbContext(DbContextOptions<RICBoxDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<Package>(package =>
        {
            package.HasKey(x => new { x.Id, x.Architecture });
            package.Property(x => x.Version)
                .HasConversion(v => v.ToString(), s => SemVersion.Parse(s, SemVersionStyles.Any));
        });
    }
}
