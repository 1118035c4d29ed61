/*
 * RecentFilesService reads and stores its list as names joined by "|". Trace: from "a|b", adding b
 * moves it to the front, then c to f each go first, giving f, e, d, c, b with a dropped, so at
 * most five names are kept. Removing d leaves four, and removing an absent name changes nothing.
 */
using JaldeVia.Core.Settings;
using JaldeVia.UI.Core.Services;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class RecentFilesServiceTests
{
    private class Settings : IRecentFileSettings
    {
        public string RecentFilenames { get; set; } = "";
    }

    [Fact]
    public void Add_puts_newest_first_within_the_limit_and_Store_round_trips()
    {
        var settings = new Settings { RecentFilenames = "a|b" };
        var service = new RecentFilesService(settings);

        service.Add("b");
        foreach (var name in new[] { "c", "d", "e", "f" })
            service.Add(name);
        service.Remove("d");
        service.Remove("missing");
        service.Store();

        Assert.Equal(["f", "e", "c", "b"], service.RecentFilenames);
        Assert.Equal("f|e|c|b", settings.RecentFilenames);
        Assert.Equal(service.RecentFilenames, new RecentFilesService(settings).RecentFilenames);
    }
}
