// Stand-in for the SAML engine of the library that the site imports: it writes SAML 2.0
// authentication requests and reads SAML 2.0 responses. It neither signs nor checks signatures.
using System;
using System.Collections.Generic;
using System.Xml;
using eu.stork.peps.auth.commons;

namespace eu.stork.peps.auth.engine
{
    internal static class SAMLNamespaces
    {
        public const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
        public const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";
        public const string Stork = "urn:eu:stork:sp:extensions";
    }

    public class SAMLRequest
    {
        public string Destination { get; set; }
        public string AssertionConsumerServiceURL { get; set; }
        public string Country { get; set; }
        public string ProviderName { get; set; }
        public string Issuer { get; set; }
        public string QAALevel { get; set; }
        public string Id { get; set; }

        internal readonly List<KeyValuePair<int, bool>> Attributes = new List<KeyValuePair<int, bool>>();

        public void AddAttribute(int id, bool required)
        {
            Attributes.Add(new KeyValuePair<int, bool>(id, required));
        }
    }

    public class SAMLResponse
    {
        private class Attribute
        {
            public string Status;
            public string Value;
            public Dictionary<string, string> ComplexValue;
        }

        private readonly List<int> ids = new List<int>();
        private readonly Dictionary<int, Attribute> attributes = new Dictionary<int, Attribute>();

        public int ErrorCode { get; internal set; }
        public int StatusCode { get; internal set; }
        public string StatusCodeStr { get; internal set; }
        public string SubStatusCodeStr { get; internal set; }
        public string StatusMessage { get; internal set; }

        internal void AddAttribute(int id, string status, string value, Dictionary<string, string> complexValue)
        {
            ids.Add(id);
            attributes[id] = new Attribute { Status = status, Value = value, ComplexValue = complexValue };
        }

        public List<int> GetAttributeIds() { return new List<int>(ids); }

        public bool isAttributeComplex(int id) { return attributes[id].ComplexValue != null; }

        public string GetAttributeValue(int id) { return attributes[id].Value; }

        public Dictionary<string, string> GetAttributeComplexValue(int id) { return attributes[id].ComplexValue; }

        public string GetAttributeStatusStr(int id) { return attributes[id].Status; }
    }

    public class SAMLEngine
    {
        public static readonly SAMLEngine Instance = new SAMLEngine();

        private const string SuccessStatus = "urn:oasis:names:tc:SAML:2.0:status:Success";

        /// <summary>The folder of the engine's configuration; this stand-in reads nothing from it.</summary>
        public string Folder { get; private set; }

        public void Init(string folder)
        {
            Folder = folder;
        }

        public XmlDocument GenerateRequest(SAMLRequest request)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("samlp", "AuthnRequest", SAMLNamespaces.Protocol);
            doc.AppendChild(root);
            root.SetAttribute("xmlns:saml", SAMLNamespaces.Assertion);
            root.SetAttribute("xmlns:stork", SAMLNamespaces.Stork);
            root.SetAttribute("ID", request.Id);
            root.SetAttribute("Version", "2.0");
            root.SetAttribute("IssueInstant", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
            root.SetAttribute("Destination", request.Destination);
            root.SetAttribute("AssertionConsumerServiceURL", request.AssertionConsumerServiceURL);
            root.SetAttribute("ProviderName", request.ProviderName);
            root.SetAttribute("ProtocolBinding", "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST");

            root.AppendChild(doc.CreateElement("saml", "Issuer", SAMLNamespaces.Assertion)).InnerText = request.Issuer;
            XmlElement extensions = (XmlElement)root.AppendChild(doc.CreateElement("samlp", "Extensions", SAMLNamespaces.Protocol));
            extensions.AppendChild(doc.CreateElement("stork", "QAALevel", SAMLNamespaces.Stork)).InnerText = request.QAALevel;
            extensions.AppendChild(doc.CreateElement("stork", "Country", SAMLNamespaces.Stork)).InnerText = request.Country;
            XmlElement requested = (XmlElement)extensions.AppendChild(doc.CreateElement("stork", "RequestedAttributes", SAMLNamespaces.Stork));
            foreach (KeyValuePair<int, bool> attribute in request.Attributes)
            {
                XmlElement element = (XmlElement)requested.AppendChild(doc.CreateElement("stork", "RequestedAttribute", SAMLNamespaces.Stork));
                element.SetAttribute("Name", CitizenAttributes.Instance.GetFriendlyName(attribute.Key));
                element.SetAttribute("isRequired", attribute.Value.ToString());
            }
            return doc;
        }

        public SAMLResponse HandleResponse(XmlDocument doc)
        {
            SAMLResponse response = new SAMLResponse();
            XmlElement root = doc.DocumentElement;
            if (root == null || root.LocalName != "Response" || root.NamespaceURI != SAMLNamespaces.Protocol)
            {
                response.ErrorCode = SAMLConstants.ErrorCodes.NotSAMLResponse;
                return response;
            }

            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("samlp", SAMLNamespaces.Protocol);
            ns.AddNamespace("saml", SAMLNamespaces.Assertion);

            XmlElement status = (XmlElement)root.SelectSingleNode("samlp:Status/samlp:StatusCode", ns);
            response.StatusCodeStr = status == null ? null : status.GetAttribute("Value");
            response.StatusCode = response.StatusCodeStr == SuccessStatus ? 0 : 1;
            XmlElement subStatus = status == null ? null : (XmlElement)status.SelectSingleNode("samlp:StatusCode", ns);
            response.SubStatusCodeStr = subStatus == null ? null : subStatus.GetAttribute("Value");
            XmlNode message = root.SelectSingleNode("samlp:Status/samlp:StatusMessage", ns);
            response.StatusMessage = message == null ? null : message.InnerText;

            foreach (XmlElement attribute in root.SelectNodes("saml:Assertion/saml:AttributeStatement/saml:Attribute", ns))
            {
                int id = CitizenAttributes.Instance.GetId(attribute.GetAttribute("Name"));
                if (id < 0) continue;
                XmlElement value = (XmlElement)attribute.SelectSingleNode("saml:AttributeValue", ns);
                Dictionary<string, string> parts = null;
                if (value != null && value.SelectSingleNode("*") != null)
                {
                    parts = new Dictionary<string, string>();
                    foreach (XmlElement part in value.SelectNodes("*"))
                        parts[part.LocalName] = part.InnerText;
                }
                response.AddAttribute(id, attribute.GetAttribute("AttributeStatus"), value == null ? null : value.InnerText, parts);
            }
            return response;
        }
    }
}
