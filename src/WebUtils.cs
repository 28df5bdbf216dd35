/*
 * Builds the HTML that carries a SAML request to a SPEPS. The form's target comes from the
 * appSetting "<spepsCountry>.SPEPSURL", which must be present and non-empty or a
 * ConfigurationErrorsException is thrown. The returned markup holds three hidden fields and a
 * script that submits the form as soon as the page loads.
 */
using System;
using System.Text;
using System.Web;

namespace eu.stork.sp
{
    public static class WebUtils
    {
        /// <summary>
        /// Builds a form that posts the SAML request to the SPEPS of the given country, and submits it at once.
        /// </summary>
        public static string PreparePOSTForm(string samlRequestField, string relayStateField, string countryField,
            string samlRequest, string relayState, string spepsCountry, string cpepsCountry)
        {
            string url = ConfigurationSettingsHelper.GetCriticalConfigSetting(spepsCountry + ".SPEPSURL");
            StringBuilder sb = new StringBuilder();
            sb.Append("<form id=\"SAMLRequestForm\" method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">");
            sb.Append(HiddenField(samlRequestField, samlRequest));
            sb.Append(HiddenField(relayStateField, relayState));
            // The country field carries the CPEPS country; the SPEPS country only chooses the URL.
            sb.Append(HiddenField(countryField, cpepsCountry));
            sb.Append("</form><script type=\"text/javascript\">document.getElementById('SAMLRequestForm').submit();</script>");
            return sb.ToString();
        }

        private static string HiddenField(string name, string value)
        {
            return "<input type=\"hidden\" name=\"" + HttpUtility.HtmlAttributeEncode(name) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"/>";
        }
    }
}
