// Stand-in for the Rbpac package server (the outside service behind Constants.DefaultRbpacUrl).
// Answers exactly the requests that Rbpac.Protocol's RbpacClient sends, on 127.0.0.1.
// Start: dotnet run --project stubs/RbpacServer -- <port> <folder>; client URL http://127.0.0.1:<port>/
using System.Net;
using Rbpac.Packaging;

namespace RbpacServer;

/// <summary>
/// Maps each route onto one PackageStore method over the folder given as the second argument,
/// listening only on the loopback address. Missing query values fall back to skip 0, take 20 and no
/// prereleases, and PATCH unlists a version while POST lists it again.
/// </summary>
public static class Program
{
    public static Task Main(string[] args) => Create(int.Parse(args[0]), args[1]).RunAsync();

    public static WebApplication Create(int port, string folder)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseKestrel(options => options.Listen(IPAddress.Loopback, port));
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        var store = new PackageStore(folder);

        app.MapGet("/search", async (string? q, int? skip, int? take, bool? prerelease, Architecture? architecture) =>
            await store.SearchAsync(q, skip ?? 0, take ?? 20, prerelease ?? false, architecture));
        app.MapGet("/search/versions/{id}", async (string id, bool? prerelease, Architecture? architecture) =>
            await store.VersionsAsync(id, prerelease ?? false, architecture));
        app.MapGet("/search/metadata/{id}/{version}/{arch}", async (string id, string version, Architecture arch) =>
            await store.MetadataAsync(id, version, arch));
        app.MapGet("/search/dependents/{id?}", async (string? id) => await store.DependentsAsync(id ?? string.Empty));

        app.MapGet("/package/{id}/{version}/{arch}/rbpkg", async (string id, string version, Architecture arch) =>
            await store.OpenPackageAsync(id, version, arch) is { } path
                ? Results.File(path, "application/octet-stream")
                : Results.NotFound());
        app.MapGet("/package/{id}/{version}/{arch}/rbspec", async (string id, string version, Architecture arch) =>
            await store.ReadEntryAsync(id, version, arch, readme: false) is { } stream
                ? Results.Stream(stream, "application/json")
                : Results.NotFound());
        app.MapGet("/package/{id}/{version}/{arch}/readme", async (string id, string version, Architecture arch) =>
            await store.ReadEntryAsync(id, version, arch, readme: true) is { } stream
                ? Results.Stream(stream, "text/markdown")
                : Results.NotFound());

        app.MapPut("/package", async (HttpRequest request) => await store.PublishAsync(request.Body));
        app.MapDelete("/package/{id}/{version}/{arch}", async (string id, string version, Architecture arch) =>
            await store.DeleteAsync(id, version, arch) ? Results.Ok() : Results.NotFound());
        app.MapMethods("/package/{id}/{version}/{arch}", ["PATCH"], async (string id, string version, Architecture arch) =>
            await store.SetListedAsync(id, version, arch, listed: false) ? Results.Ok() : Results.NotFound());
        app.MapPost("/package/{id}/{version}/{arch}", async (string id, string version, Architecture arch) =>
            await store.SetListedAsync(id, version, arch, listed: true) ? Results.Ok() : Results.NotFound());

        return app;
    }
}
