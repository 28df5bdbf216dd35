<%@ WebHandler Language="C#" Class="SPEPS" %>
// Stand-in for a country's authentication service (SPEPS): it authenticates nobody and signs nothing.
// It reads the posted SAML request and answers each requested attribute from citizen.xml beside it,
// with a page that posts a successful SAML response back to the request's AssertionConsumerServiceURL.
using System;
using System.Configuration;
using System.Text;
using System.Web;
using System.Xml;

public class SPEPS : IHttpHandler
{
    const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
    const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";

    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        XmlDocument request = new XmlDocument();
        request.XmlResolver = null;
        string acsUrl;
        try
        {
            string b64 = context.Request.Form[ConfigurationManager.AppSettings["samlRequestField"]];
            request.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(b64 ?? "")));
            acsUrl = request.DocumentElement.GetAttribute("AssertionConsumerServiceURL");
            if (acsUrl == "") throw new FormatException("the request has no AssertionConsumerServiceURL");
        }
        catch (Exception ex)
        {
            context.Response.StatusCode = 400;
            context.Response.Write("<html><body><h1>400</h1><p>O pedido SAML não pode ser lido: " + HttpUtility.HtmlEncode(ex.Message) + "</p></body></html>");
            return;
        }

        XmlDocument citizen = new XmlDocument();
        citizen.Load(context.Server.MapPath("citizen.xml"));

        XmlDocument response = new XmlDocument();
        XmlElement root = response.CreateElement("samlp", "Response", Protocol);
        response.AppendChild(root);
        root.SetAttribute("xmlns:saml", Assertion);
        root.SetAttribute("ID", "_" + Guid.NewGuid());
        root.SetAttribute("InResponseTo", request.DocumentElement.GetAttribute("ID"));
        root.SetAttribute("Version", "2.0");
        root.SetAttribute("IssueInstant", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
        root.SetAttribute("Destination", acsUrl);
        XmlElement status = (XmlElement)root.AppendChild(response.CreateElement("samlp", "Status", Protocol));
        ((XmlElement)status.AppendChild(response.CreateElement("samlp", "StatusCode", Protocol)))
            .SetAttribute("Value", "urn:oasis:names:tc:SAML:2.0:status:Success");
        XmlNode statement = root.AppendChild(response.CreateElement("saml", "Assertion", Assertion))
            .AppendChild(response.CreateElement("saml", "AttributeStatement", Assertion));

        foreach (XmlElement requested in request.SelectNodes("//*[local-name()='RequestedAttribute']"))
        {
            string name = requested.GetAttribute("Name");
            XmlElement attribute = (XmlElement)statement.AppendChild(response.CreateElement("saml", "Attribute", Assertion));
            attribute.SetAttribute("Name", name);
            XmlElement data = citizen.DocumentElement[name];
            attribute.SetAttribute("AttributeStatus", data == null ? "NotAvailable" : "Available");
            if (data == null) continue;
            XmlElement value = (XmlElement)attribute.AppendChild(response.CreateElement("saml", "AttributeValue", Assertion));
            if (data.SelectSingleNode("*") == null)
                value.InnerText = data.InnerText;
            else
                foreach (XmlElement part in data.SelectNodes("*"))
                    value.AppendChild(response.CreateElement(part.LocalName)).InnerText = part.InnerText;
        }

        context.Response.ContentType = "text/html";
        context.Response.Write("<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\""
            + HttpUtility.HtmlAttributeEncode(acsUrl) + "\">"
            + Hidden(ConfigurationManager.AppSettings["samlResponseField"], Convert.ToBase64String(Encoding.UTF8.GetBytes(response.OuterXml)))
            + Hidden(ConfigurationManager.AppSettings["relayStateField"], context.Request.Form[ConfigurationManager.AppSettings["relayStateField"]])
            + "<noscript><input type=\"submit\" value=\"Continuar\"/></noscript></form></body></html>");
    }

    static string Hidden(string name, string value)
    {
        return "<input type=\"hidden\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"/>";
    }
}
