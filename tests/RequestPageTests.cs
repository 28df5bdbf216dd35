/*
 * Drives Default.aspx through Browser and checks both what the form shows and what it sends. Each
 * test fetches the page, changes a few fields through PostBack, and inspects either the
 * re-rendered fields or the SAML request decoded from the auto-submitting form. A postback that
 * names a control in __EVENTTARGET runs that control's server-side handler without submitting,
 * while adding btnPOST makes the site answer with the request form. Checkbox list entries are
 * named by index with the attribute id as value, so "cbListAttributes$1" = "2" ticks givenName, id
 * 2.
 */
using System.Xml;

namespace Security.Tests;

/// <summary>Jobs 1 to 4: Default.aspx shows the request form and sends the SAML request.</summary>
public class RequestPageTests
{
    private const string Page = Browser.Site + "Default.aspx";

    /// <summary>
    /// Reads the SAMLRequest hidden field as base64 UTF-8 XML and returns the root AuthnRequest
    /// element.
    /// </summary>
    private static XmlElement SentRequest(string html) =>
        Browser.Xml(Browser.Decode(Browser.RequestForm(html)["SAMLRequest"])).DocumentElement;

    /// <summary>
    /// The engine writes isRequired with bool.ToString, so only "True" counts as required.
    /// </summary>
    private static Dictionary<string, bool> RequestedAttributes(XmlElement request) =>
        request.GetElementsByTagName("stork:RequestedAttribute").Cast<XmlElement>()
            .ToDictionary(a => a.GetAttribute("Name"), a => a.GetAttribute("isRequired") == "True");

    [Fact]
    public async Task FormShowsLabelsSettingsCountriesAndAttributes()
    {
        var html = await new Browser().Get(Page);
        foreach (var text in new[] { "Bem-Vindo ao SP!", "País SPEPS:", "País CPEPS:", "Nivel de Garantia:", "Endereco de Retorno:", "Obrigatorios:", "Morada", "Nome próprio" })
            Assert.Contains(text, html);
        var fields = Browser.Fields(html);
        Assert.Equal("SP DEMO ASP.NET", fields["TextBoxProviderName"]);
        Assert.Equal("3", fields["TextBoxQAALevel"]);
        Assert.Equal("http://127.0.0.1:8080/", fields["TextBoxSAMLIssuer"]);
        Assert.Equal("http://127.0.0.1:8080/ReturnPage.sp", fields["TextBoxReturnURL"]);
        // Each search starts at that list's name, so the option found belongs to it or to a later
        // list, never to an earlier one.
        Assert.Contains("<option value=\"ES\">", html.Substring(html.IndexOf("name=\"countryList\"")));
        Assert.Contains("<option value=\"IT\">", html.Substring(html.IndexOf("name=\"DropDownListCPEPSCountry\"")));
        Assert.Contains("name=\"cbListAttributes$5\"", html);
        Assert.Contains("name=\"cbListRequired$5\"", html);
        // Without the test query string the test table must not be rendered.
        Assert.DoesNotContain("TableSAMLTests", html);
    }

    [Fact]
    public async Task AllBoxesCheckAndClearTheLists()
    {
        var browser = new Browser();
        // Fields leaves unchecked boxes out, so counting keys with the list's name and $ gives the
        // number of ticked boxes in that list.
        int Checked(string html, string list) => Browser.Fields(html).Keys.Count(k => k.StartsWith(list + "$"));

        // Ticking CheckBoxAllAttr ticks all six attributes and none of the required boxes.
        var html = await browser.PostBack(await browser.Get(Page), new() { ["__EVENTTARGET"] = "CheckBoxAllAttr", ["CheckBoxAllAttr"] = "on" });
        Assert.Equal((6, 0), (Checked(html, "cbListAttributes"), Checked(html, "cbListRequired")));
        // Unticking it must clear both lists, even with cbListRequired$0 ticked in the same post.
        html = await browser.PostBack(html, new() { ["__EVENTTARGET"] = "CheckBoxAllAttr", ["CheckBoxAllAttr"] = null, ["cbListRequired$0"] = "1" });
        Assert.Equal((0, 0), (Checked(html, "cbListAttributes"), Checked(html, "cbListRequired")));
        // Ticking CheckBoxAllRequired ticks all six boxes in both lists.
        html = await browser.PostBack(html, new() { ["__EVENTTARGET"] = "CheckBoxAllRequired", ["CheckBoxAllRequired"] = "on" });
        Assert.Equal((6, 6), (Checked(html, "cbListAttributes"), Checked(html, "cbListRequired")));
        // Unticking it clears only the required list and leaves the attributes ticked.
        html = await browser.PostBack(html, new() { ["__EVENTTARGET"] = "CheckBoxAllRequired", ["CheckBoxAllRequired"] = null });
        Assert.Equal((6, 0), (Checked(html, "cbListAttributes"), Checked(html, "cbListRequired")));
    }

    [Fact]
    public async Task SubmitSendsTheRequestToTheChosenSpeps()
    {
        var browser = new Browser();
        var html = await browser.PostBack(await browser.Get(Page), new()
        {
            ["countryList"] = "ES", ["DropDownListCPEPSCountry"] = "IT", ["TextBoxProviderName"] = "Outro SP", ["TextBoxQAALevel"] = "2",
            ["cbListAttributes$1"] = "2", ["cbListRequired$1"] = "2", ["cbListAttributes$5"] = "6", ["btnPOST"] = "Submit",
        });
        // The form posts to the SPEPS URL configured for ES, while the hidden country field and
        // the request's Country carry the CPEPS choice IT.
        Assert.Contains("action=\"http://127.0.0.1:8081/SPEPS.ashx\"", html);
        var form = Browser.RequestForm(html);
        Assert.Equal("IT", form["country"]);
        Assert.False(string.IsNullOrEmpty(form["RelayState"]));
        var request = SentRequest(html);
        Assert.Equal("http://127.0.0.1:8081/SPEPS.ashx", request.GetAttribute("Destination"));
        Assert.Equal("http://127.0.0.1:8080/ReturnPage.sp", request.GetAttribute("AssertionConsumerServiceURL"));
        Assert.Equal("Outro SP", request.GetAttribute("ProviderName"));
        Assert.Equal("http://127.0.0.1:8080/", request.GetElementsByTagName("saml:Issuer")[0].InnerText);
        Assert.Equal("2", request.GetElementsByTagName("stork:QAALevel")[0].InnerText);
        Assert.Equal("IT", request.GetElementsByTagName("stork:Country")[0].InnerText);
        // Only ticked attributes are requested; givenName is required because its required box was
        // ticked, the address is not.
        Assert.Equal(new Dictionary<string, bool> { ["givenName"] = true, ["canonicalResidenceAddress"] = false }, RequestedAttributes(request));
    }

    [Fact]
    public async Task SubmitWithoutAttributesOnlyAlerts()
    {
        var browser = new Browser();
        var html = await browser.PostBack(await browser.Get(Page), new() { ["btnPOST"] = "Submit" });
        // With no attribute ticked the page answers with an alert script and builds no request
        // form.
        Assert.Contains("window.alert('Tem que seleccionar pelo menos um atributo!')", html);
        Assert.DoesNotContain("SAMLRequestForm", html);
    }

    [Fact]
    public async Task TestModeSendsMalformedAndChangedRequests()
    {
        var browser = new Browser();
        var page = await browser.Get(Page + "?test=2");
        Assert.Contains("id=\"TableSAMLTests\"", page);

        var html = await browser.PostBack(page, new() { ["CheckBoxXMLMalFormed"] = "on", ["btnPOST"] = "Submit" });
        // The malformed request is found by the stray "<" before the closing tag, so the decoded
        // text is searched as a string, not parsed.
        Assert.Contains("<</samlp:AuthnRequest>", Browser.Decode(Browser.RequestForm(html)["SAMLRequest"]));

        html = await browser.PostBack(page, new()
        {
            ["CheckBoxChangeSignedContent"] = "on", ["btnPOST"] = "Submit",
            ["cbListAttributes$1"] = "2", ["cbListRequired$1"] = "2", ["cbListAttributes$2"] = "3",
        });
        // With CheckBoxChangeSignedContent ticked, every attribute must be sent as not required,
        // even though givenName's required box was ticked.
        Assert.Equal(new Dictionary<string, bool> { ["givenName"] = false, ["surname"] = false }, RequestedAttributes(SentRequest(html)));
    }

    [Fact]
    public async Task TestModeSendsTheTextOfItsBoxes()
    {
        var browser = new Browser();
        var page = await browser.Get(Page + "?test=2");
        Assert.DoesNotContain("TextBoxSAMLrequest", page);
        // CheckBoxSendTwice reveals LinkButtonGenerateRequest; generating fills
        // TextBoxSAMLrequest, and the next submit must send that exact text instead of building a
        // new request.
        var html = await browser.PostBack(page, new() { ["__EVENTTARGET"] = "CheckBoxSendTwice", ["CheckBoxSendTwice"] = "on" });
        Assert.Contains("LinkButtonGenerateRequest", html);
        html = await browser.PostBack(html, new() { ["__EVENTTARGET"] = "LinkButtonGenerateRequest" });
        var generated = Browser.Fields(html)["TextBoxSAMLrequest"];
        Assert.Equal("AuthnRequest", Browser.Xml(Browser.Decode(generated)).DocumentElement.LocalName);
        html = await browser.PostBack(html, new() { ["btnPOST"] = "Submit" });
        Assert.Equal(generated, Browser.RequestForm(html)["SAMLRequest"]);

        foreach (var (box, text) in new[] { ("CheckBoxNoSAMLv2Schema", "TextBoxNotSAMLv2Schema"), ("CheckBoxInvalidAttributes", "TextBoxInvalidAttributes") })
        {
            // Each pair starts from the fresh test-mode page, so one box's state does not carry
            // into the next.
            html = await browser.PostBack(page, new() { ["__EVENTTARGET"] = box, [box] = "on" });
            Assert.Contains("name=\"" + text + "\"", html);
            html = await browser.PostBack(html, new() { [text] = "typed " + box, ["btnPOST"] = "Submit" });
            // The typed text is posted as the SAMLRequest field as it stands, with no base64
            // encoding.
            Assert.Equal("typed " + box, Browser.RequestForm(html)["SAMLRequest"]);
        }
    }
}
