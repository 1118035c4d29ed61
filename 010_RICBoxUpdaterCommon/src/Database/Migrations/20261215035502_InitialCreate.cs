/*
 * Migration that creates and drops the Packages table for RICBoxDbContext; the updater's Main
 * applies it through Database.Migrate on the shared SQLite file.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RICBox.Updater.Common.Database.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Columns follow Package: the enums become INTEGER, while DateTime and the converted
            // SemVersion are stored as TEXT; every column is non-nullable, so unset text holds
            // empty strings rather than nulls.
            migrationBuilder.CreateTable(
                name: "Packages",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Architecture = table.Column<int>(type: "INTEGER", nullable: false),
                    Version = table.Column<string>(type: "TEXT", nullable: false),
                    QueuedUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    InstalledUtc = table.Column<DateTime>(type: "TEXT", nullable: false),
                    State = table.Column<int>(type: "INTEGER", nullable: false),
                    RbpkgPath = table.Column<string>(type: "TEXT", nullable: false),
                    ErrorMessage = table.Column<string>(type: "TEXT", nullable: false),
                    ExitCode = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key on Id and Architecture, the same key as OnModelCreating, so
                    // one id can have one row per architecture.
                    table.PrimaryKey("PK_Packages", x => new { x.Id, x.Architecture });
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes the table along with every queued and installed package row.
            migrationBuilder.DropTable(
                name: "Packages");
        }
    }
}
