/*
 * Posts hand-built SAML responses straight to the return URL, base64-encoded in a SAMLResponse
 * field, and checks the page the site ends on. Response wraps a status and attribute statements in
 * the protocol and assertion namespaces that the engine reads, so each test writes only the parts
 * it varies.
 */
using System.Text;

namespace Security.Tests;

/// <summary>Jobs 5 and 6: the return URL reads the SAML response and SuccessPage.aspx shows it.</summary>
public class ResponseTests
{
    private const string ReturnUrl = Browser.Site + "ReturnPage.sp";

    private static async Task<string> PostResponse(Browser browser, string xml) =>
        await browser.Post(ReturnUrl, new() { ["SAMLResponse"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml)) });

    private static string Response(string status, string assertion) =>
        "<samlp:Response xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\" xmlns:saml=\"urn:oasis:names:tc:SAML:2.0:assertion\">"
        + "<samlp:Status>" + status + "</samlp:Status><saml:Assertion><saml:AttributeStatement>" + assertion
        + "</saml:AttributeStatement></saml:Assertion></samlp:Response>";

    [Fact]
    public async Task SuccessShowsAttributesThenSessionExpires()
    {
        var browser = new Browser();
        // Three attribute shapes: an escaped simple value, a complex value whose child elements
        // become name=value lines, and an attribute with no AttributeValue, which shows an empty
        // cell.
        var html = await PostResponse(browser, Response(
            "<samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Success\"/>",
            "<saml:Attribute Name=\"surname\" AttributeStatus=\"Available\"><saml:AttributeValue>Sa &amp; Costa</saml:AttributeValue></saml:Attribute>"
            + "<saml:Attribute Name=\"canonicalResidenceAddress\" AttributeStatus=\"Available\"><saml:AttributeValue><street>Rua Nova</street><town>Porto</town></saml:AttributeValue></saml:Attribute>"
            + "<saml:Attribute Name=\"eMail\" AttributeStatus=\"Withheld\"/>"));
        Assert.Equal(Browser.Site + "SuccessPage.aspx", browser.Url);
        Assert.Contains("Autenticação com sucesso.", html);
        // The XML reader decodes &amp; to &, so the page must HTML-encode the value again for this
        // row to match.
        Assert.Contains("<tr><td>surname</td><td>Sa &amp; Costa</td><td>Available</td></tr>", html);
        Assert.Contains("<td>canonicalResidenceAddress</td><td>street=Rua Nova<br/>town=Porto<br/></td><td>Available</td>", html);
        Assert.Contains("<tr><td>eMail</td><td></td><td>Withheld</td></tr>", html);

        // A second visit finds no stored result, so the success page shows a response only once.
        html = await browser.Get(Browser.Site + "SuccessPage.aspx");
        Assert.Contains("A sessão expirou.", html);
        Assert.DoesNotContain("surname", html);
    }

    [Fact]
    public async Task FailureShowsStatusSubStatusAndMessage()
    {
        var html = await PostResponse(new Browser(), Response(
            "<samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:Responder\"><samlp:StatusCode Value=\"urn:oasis:names:tc:SAML:2.0:status:AuthnFailed\"/></samlp:StatusCode>"
            + "<samlp:StatusMessage>Cidadao cancelou</samlp:StatusMessage>", ""));
        Assert.Contains("A autenticação falhou.", html);
        Assert.Contains("Estado: </span>urn:oasis:names:tc:SAML:2.0:status:Responder", html);
        Assert.Contains("Sub-estado: </span>urn:oasis:names:tc:SAML:2.0:status:AuthnFailed", html);
        Assert.Contains("Mensagem: </span>Cidadao cancelou", html);
    }

    [Fact]
    public async Task DocumentThatIsNoResponseShowsTheErrorDescription()
    {
        // An AuthnRequest root is not a Response, so the engine sets NotSAMLResponse and the page
        // shows that code's description.
        var html = await PostResponse(new Browser(), "<samlp:AuthnRequest xmlns:samlp=\"urn:oasis:names:tc:SAML:2.0:protocol\"/>");
        Assert.Contains("A autenticação falhou.", html);
        Assert.Contains("Erro: </span>O documento recebido não é uma resposta SAML.", html);
    }
}
