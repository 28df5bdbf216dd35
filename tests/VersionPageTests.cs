/*
 * Fetches WebForm2.aspx and checks that it shows the version file's XML with the expected name and
 * version.
 */
namespace Security.Tests;

/// <summary>Job 7: WebForm2.aspx shows the version file.</summary>
public class VersionPageTests
{
    [Fact]
    public async Task ShowsTheVersionFile()
    {
        var html = await new Browser().Get(Browser.Site + "WebForm2.aspx");
        Assert.Contains("<SPVersionControl><Name>SP DEMO ASP.NET</Name><Version>1.0.0</Version>", html);
    }
}
