/*
 * Runs one full sign-in: submits Default.aspx with givenName, eMail and a required address ticked,
 * hands the request form to the SPEPS service, posts its page back, and checks the success page's
 * rows.
 */
namespace Security.Tests;

/// <summary>Job 8: Default.aspx, the SPEPS stand-in, the return URL and SuccessPage.aspx, as a browser goes.</summary>
public class LoginLoopTests
{
    [Fact]
    public async Task SubmitThroughTheSpepsStandInShowsTheCitizensValues()
    {
        var browser = new Browser();
        var html = await browser.PostBack(await browser.Get(Browser.Site + "Default.aspx"), new()
        {
            ["cbListAttributes$1"] = "2", ["cbListAttributes$4"] = "5", ["cbListAttributes$5"] = "6", ["cbListRequired$5"] = "6", ["btnPOST"] = "Submit",
        });
        html = await browser.Post("http://127.0.0.1:8081/SPEPS.ashx", Browser.RequestForm(html));
        // An empty change set posts that service's page exactly as served.
        html = await browser.PostBack(html, new());
        Assert.Equal(Browser.Site + "SuccessPage.aspx", browser.Url);
        Assert.Contains("<tr><td>givenName</td><td>Maria</td><td>Available</td></tr>", html);
        Assert.Contains("street=Rua Augusta<br/>houseNumber=100<br/>town=Lisboa<br/>postalCode=1100-053<br/>", html);
        Assert.Contains("<tr><td>eMail</td><td></td><td>NotAvailable</td></tr>", html);
    }

}
