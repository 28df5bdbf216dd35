/*
 * Gives the tests a minimal browser built on one HttpClient, whose default handler keeps cookies
 * between calls. Get and Post record in Url the address of the final response, and PostBack
 * resolves a form's action against it. Fields scrapes a page's inputs, text areas and selects with
 * regular expressions, so a test can take a page, change a few fields and send it back.
 * RequestForm, Decode and Xml then turn the site's auto-submitting form into the SAML XML it
 * carries.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Security.Tests;

/// <summary>An HTTP client that keeps its cookies and posts forms back as a browser does.</summary>
public class Browser
{
    public const string Site = "http://127.0.0.1:8080/";
    private readonly HttpClient client = new HttpClient();

    public string Url { get; private set; }

    public async Task<string> Get(string url) => await Read(await client.GetAsync(url));

    public async Task<string> Post(string url, Dictionary<string, string> fields) =>
        await Read(await client.PostAsync(url, new FormUrlEncodedContent(fields)));

    private async Task<string> Read(HttpResponseMessage response)
    {
        // After a followed redirect RequestMessage is the last request sent, so Url is the page
        // the client ended on, which tests compare with the page they expect.
        Url = response.RequestMessage.RequestUri.ToString();
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>The fields that a browser would post from this HTML: hidden and text inputs, checked boxes, text areas and selects.</summary>
    public static Dictionary<string, string> Fields(string html)
    {
        var fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(html, "<input\\b[^>]*>"))
        {
            var a = Attributes(input.Value);
            // Unnamed inputs and submit buttons are left out, so a test adds the button it clicks
            // through its changes.
            if (!a.ContainsKey("name") || a.GetValueOrDefault("type") == "submit") continue;
            // A checked box with no value attribute posts "on", as browsers do.
            if (a.GetValueOrDefault("type") == "checkbox" && !a.ContainsKey("checked")) continue;
            fields[a["name"]] = a.GetValueOrDefault("value", "on");
        }
        foreach (Match area in Regex.Matches(html, "<textarea\\b[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            fields[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
        foreach (Match select in Regex.Matches(html, "<select\\b[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            var options = Regex.Matches(select.Groups[2].Value, "<option\\b[^>]*>");
            // When no option carries selected, the first option is posted, as a browser's default
            // choice.
            var chosen = options.FirstOrDefault(o => o.Value.Contains("selected")) ?? options[0];
            fields[select.Groups[1].Value] = Attributes(chosen.Value)["value"];
        }
        return fields;
    }

    private static Dictionary<string, string> Attributes(string tag)
    {
        var attributes = new Dictionary<string, string>();
        // Only double-quoted name="value" pairs are read, so a box counts as checked only when
        // written as checked="..."; $, : and . are allowed so names such as cbListAttributes$1
        // match.
        foreach (Match m in Regex.Matches(tag, "([\\w$:.-]+)=\"([^\"]*)\""))
            attributes[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        return attributes;
    }

    /// <summary>Posts the page's form back, with these changes (a null value removes the field).</summary>
    public async Task<string> PostBack(string html, Dictionary<string, string> changes)
    {
        var fields = Fields(html);
        foreach (var change in changes)
            if (change.Value == null) fields.Remove(change.Key); else fields[change.Key] = change.Value;
        // The first form's action is HTML-decoded and resolved against Url, so a relative action
        // posts back to the current page's folder.
        var action = Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value;
        return await Post(new Uri(new Uri(Url), WebUtility.HtmlDecode(action)).ToString(), fields);
    }

    /// <summary>The fields of the form that the site answered to send the SAML request.</summary>
    public static Dictionary<string, string> RequestForm(string html)
    {
        int start = html.IndexOf("id=\"SAMLRequestForm\"");
        Assert.True(start >= 0, "no request form in: " + html);
        // The page is cut at the request form's id, so fields of any earlier form are left out.
        return Fields(html.Substring(start));
    }

    public static string Decode(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));

    public static XmlDocument Xml(string text)
    {
        var doc = new XmlDocument();
        doc.LoadXml(text);
        return doc;
    }
}
