using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml ;
using System.Security.Cryptography.X509Certificates;
using eu.stork.peps.auth.engine;
using eu.stork.peps.auth.commons;

namespace eu.stork.sp
{
    public partial class WebForm2 : System.Web.UI.Page
    {
        /// <summary>
        /// The SPVCFile path is resolved against the application with Server.MapPath, and the whole
        /// document is written into the Literal as its outer XML.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Create a XmlDocument object.
            XmlDocument xmlDoc = new XmlDocument();

            //Load an XML file into the XmlDocument object.
            xmlDoc.Load(Server.MapPath(ConfigurationSettingsHelper.GetCriticalConfigSetting("SPVCFile")));

            //Display all the nodes in the XML file using OuterXml.
            SPVersionControl.Text = xmlDoc.OuterXml;

        }
    }
}
