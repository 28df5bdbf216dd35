/*
 * Receives a posted SAML response, decodes it from Base64 and UTF-8, and parses it with entity
 * resolution turned off. SAMLEngine processes it, and the result is stored in the session under
 * "clientRsp" before redirecting to SuccessPage.aspx, which reads it. IRequiresSessionState is
 * what makes context.Session available here.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml ;
using eu.stork.peps.auth.commons ;
using eu.stork.peps.auth.engine ;


namespace eu.stork.sp.Handlers
{
	public class ResponseHandler : IHttpHandler  ,  IRequiresSessionState
	{

		#region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {

            string samlResponseField = ConfigurationSettingsHelper.GetCriticalConfigSetting("samlResponseField");
            String samlB64Response = context.Request.Form[samlResponseField];

            byte[] base64DecodedBytes = Convert.FromBase64String(samlB64Response);

            String samlResponseXml = Encoding.UTF8.GetString(base64DecodedBytes);

            // parse to XMLDocument
            XmlDocument xmlResponse = new XmlDocument();
            // With no resolver, external entities and DTDs that the posted XML refers to are not
            // fetched.
            xmlResponse.XmlResolver = null;
            // Keeps the text as received, since XML signature digests depend on exact content.
            xmlResponse.PreserveWhitespace = true;
            xmlResponse.LoadXml(samlResponseXml);
            SAMLEngine engine = SAMLEngine.Instance;
            engine.Init(HttpContext.Current.Server.MapPath(".") + "/bin/");

            eu.stork.peps.auth.engine.SAMLResponse samlResponse = engine.HandleResponse(xmlResponse);

            // The key must match the one SuccessPage reads.
            context.Session.Add("clientRsp", samlResponse);

            context.Response.Redirect("SuccessPage.aspx");
        }

		public bool IsReusable
		{
			// False means the runtime doesn't reuse one handler object for several requests.
			get { return false; }
		}

		#endregion

	}
}
