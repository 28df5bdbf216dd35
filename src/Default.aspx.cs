/*
 * Builds a form for sending a SAML authentication request: configuration fills the text boxes and
 * the two country lists, and CitizenAttributes fills two paired checkbox lists, one to request
 * each attribute and one to mark it required. On submit, do_POST has GetSAMLRequestB64 build the
 * request through SAMLEngine, and the HTML from WebUtils.PreparePOSTForm is written into the
 * response. The query string test=2 shows a table of test options. These options can send a pasted
 * request, reuse a generated one, break the XML, or flip a value in the generated XML. The
 * select-all and require-all toggles keep their state in ViewState across postbacks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography.X509Certificates;
using eu.stork.peps.auth.engine;
using eu.stork.peps.auth.commons;
using System.Net.Sockets;
using System.IO;
using System.Xml;


namespace eu.stork.sp
{
    public partial class _Default : System.Web.UI.Page
    {
        /// <summary>
        /// A new page object is made for each request, so this starts false each time. It is only
        /// set on a load that fills the lists, because later loads return early first.
        /// </summary>
        private bool devTest;
        /// <summary>
        /// Kept in ViewState so the toggle survives postbacks. A missing key reads as false, so the
        /// first click turns it on.
        /// </summary>
        private bool reqAll { get { return ViewState["reqAll"] != null && (bool)ViewState["reqAll"]; } set { ViewState["reqAll"] = value; } }
        /// <summary>
        /// Same pattern as reqAll, but for the require-all toggle in LinkButton1_Click.
        /// </summary>
        private bool reqAllMand { get { return ViewState["reqAllMand"] != null && (bool)ViewState["reqAllMand"]; } set { ViewState["reqAllMand"] = value; } }

        #region Private Methods

        /// <summary>
        /// This method populates the country list.
        /// </summary>
        private void PopulateCountryList()
        {
            // Each character of the separator setting splits on its own. For example, ";," splits
            // "PT;ES,IT" into three countries. Adjacent separators give empty items, because Split
            // keeps empty entries.
            char[] separator = ConfigurationSettingsHelper.GetCriticalConfigSetting("CountrySeparator").ToCharArray();
            String[] countries = ConfigurationSettingsHelper.GetCriticalConfigSetting("SPEPS.CountryList").Split(separator);

            foreach (String country in countries)
            {
                // Text and value are the same country string. Its selected value later forms the
                // configuration key "<country>.SPEPSURL".
                countryList.Items.Add(country);

            }

        }

        /// <summary>
        /// This method populates the CPEPS country list.
        /// </summary>
        private void PopulateCPEPSCountryList()
        {
            char[] separator = ConfigurationSettingsHelper.GetCriticalConfigSetting("CountrySeparator").ToCharArray();
            // Same splitting as PopulateCountryList, applied to the CPEPS list setting.
            String[] countries = ConfigurationSettingsHelper.GetCriticalConfigSetting("CPEPS.CountryList").Split(separator);

            foreach (String country in countries)
            {
                // The selected value here becomes samlRequest.Country and is also passed to
                // PreparePOSTForm.
                DropDownListCPEPSCountry.Items.Add(country);

            }
        }

        #endregion 

        protected void Page_Load(object sender, EventArgs e)
        {

            // These texts are reset from configuration on every load, postbacks included. That is
            // why GetSAMLRequestB64 reads the posted form values instead of these controls.
            TextBoxSAMLIssuer.Text = ConfigurationSettingsHelper.GetCriticalConfigSetting("SPIssuer");
            TextBoxProviderName.Text = ConfigurationSettingsHelper.GetCriticalConfigSetting("SPProviderName");
            TextBoxQAALevel.Text = ConfigurationSettingsHelper.GetCriticalConfigSetting("SPQAALevel");
            TextBoxReturnURL.Text = ConfigurationSettingsHelper.GetCriticalConfigSetting("SPReturnURL");

            //se já estiver populada, não faz nada de acrescentar
            if (cbListAttributes.Items.Count != 0) return;


            // The order of GetIds decides the order of both checkbox lists.
            CitizenAttributes citizenAttributes = CitizenAttributes.Instance;
            List<int> ids = citizenAttributes.GetIds();
      
            // Any value of "test" turns on test mode. Only "2" also shows the SAML test table.
            if (System.Web.HttpContext.Current.Request.QueryString["test"] != null)
                devTest = true;

            // The country list is made visible only outside test mode. In test mode it keeps
            // whatever visibility the markup gives it.
            if (!devTest)
                countryList.Visible = true;
            else
            {
                if (System.Web.HttpContext.Current.Request.QueryString["test"].Equals("2"))
                {
                    // Shows the test controls that do_POST and GetSAMLRequestB64 read.
                    TableSAMLTests.Visible = true;
                    Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
                }
            }

            //Populate attributes list of the SP
            foreach (int id in ids)
            {
                // Both lists use the attribute id as item value. Handlers pair an attribute with
                // its required box through FindByValue on that id.
                cbListAttributes.Items.Add(new ListItem(citizenAttributes.GetDescription(id), id.ToString()));   
                // A blank label makes this a column of bare "required" boxes beside the attribute
                // names.
                cbListRequired.Items.Add(new ListItem(" ", id.ToString()));   
            }


            // Only reached while the attribute list is empty, so later postbacks don't add the
            // countries again.
            PopulateCountryList();
            PopulateCPEPSCountryList();

        }

        /// <summary>
        /// Fills a SAMLRequest from the page and adds each selected attribute with its required
        /// flag. SAMLEngine then turns it into XML. The XML is optionally altered for tests and
        /// returned as Base64 of its UTF-8 bytes. Both do_POST and GenerateRequest call this.
        /// </summary>
        private String GetSAMLRequestB64()
        {
            SAMLRequest samlRequest = new SAMLRequest();

            // For example, a selected "PT" looks up the setting "PT.SPEPSURL".
            String spEpsField = countryList.SelectedValue + ".SPEPSURL";

            samlRequest.Destination = ConfigurationSettingsHelper.GetCriticalConfigSetting(spEpsField);
            // Reads the posted value keyed by the control ID. The control's Text was reset to the
            // configured value in Page_Load.
            samlRequest.AssertionConsumerServiceURL = HttpContext.Current.Request.Form[TextBoxReturnURL.ID];
            samlRequest.Country = DropDownListCPEPSCountry.SelectedValue;
            samlRequest.ProviderName =HttpContext.Current.Request.Form[TextBoxProviderName.ID]; 
            samlRequest.Issuer = HttpContext.Current.Request.Form[TextBoxSAMLIssuer.ID];
            samlRequest.QAALevel =HttpContext.Current.Request.Form[TextBoxQAALevel.ID]; 
            // SAML IDs are xs:ID values, which can't start with a digit. A GUID may start with
            // one, so the underscore keeps the ID valid.
            samlRequest.Id = "_" + System.Guid.NewGuid().ToString();


            CitizenAttributes citizenAttributes = CitizenAttributes.Instance;
            foreach (int attrI in citizenAttributes.GetIds())
            {
                // If an id is missing from either list, FindByValue returns null. The exception
                // that follows is swallowed and that attribute is left out.
                try
                {
                    // Only requested attributes are added. A ticked required box with its
                    // attribute unticked has no effect.
                    if (cbListAttributes.Items.FindByValue(attrI.ToString()).Selected)
                       samlRequest.AddAttribute(attrI, cbListRequired.Items.FindByValue(attrI.ToString()).Selected);
                }
                catch (Exception ex) { }
            }


            SAMLEngine engine = SAMLEngine.Instance;
            // The engine is pointed at the application's bin folder on every call, before
            // GenerateRequest.
            engine.Init(HttpContext.Current.Server.MapPath(".") + "/bin/");

            XmlDocument samlReqXML = engine.GenerateRequest(samlRequest);

            // Every closing tag "</x>" becomes "<</x>", so the result no longer parses as XML. The
            // early return means the isRequired flip below is never combined with this option.
            if (CheckBoxXMLMalFormed.Checked)
            {
                // Creates a test XML Malformed SAML Request
                // Write XML-Document to a string

                StringWriter sw = new StringWriter();
                XmlTextWriter xtw = new XmlTextWriter(sw);
                samlReqXML.WriteTo(xtw);
                String xmlMalFormedStr = sw.ToString();
                xmlMalFormedStr = xmlMalFormedStr.Replace("</", "<</");
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(xmlMalFormedStr));
            }

            // Changes only the first stork:RequestedAttribute. "True" becomes "False", and any
            // other value becomes "True". The lookup matches the qualified name, so it needs the
            // "stork" prefix.
            if (CheckBoxChangeSignedContent.Checked && samlReqXML.GetElementsByTagName("stork:RequestedAttribute").Count > 0)
            {
                // Changes the signed content of the SAML Request
                XmlElement root = samlReqXML.DocumentElement;
                //primeiro elemento q não seja TITLE and changable
                XmlNodeList elemList = root.GetElementsByTagName("stork:RequestedAttribute");
                // Index 0 is present because the condition above required at least one match.
                XmlAttributeCollection attColl = elemList[0].Attributes;
                for (int i = 0; i < attColl.Count; i++)
                {
                    if (attColl.Item(i).Name.Equals("isRequired"))
                    {
                        if ("True".Equals(attColl.Item(i).Value))
                        {
                            attColl.Item(i).Value = "False";
                            break;
                        }
                        else
                        {
                            attColl.Item(i).Value = "True";
                            break;
                        }
                    }
                }
            }
         
            // Uses the document's serialized XML, including any isRequired change made above.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(samlReqXML.OuterXml));
        }




        /// <summary>
        /// Handles the submit button. Outside test=2 it needs at least one requested attribute.
        /// With test=2 it checks the pasted-request options in a fixed order: send twice, then
        /// non-SAMLv2 schema, then invalid attributes. If none of these has text, it generates a
        /// new request.
        /// </summary>
        protected void do_POST(object sender, EventArgs e)
        {
            //Verifies if it is selected at least 1 attribute
            int i;
            bool reqSelected = false;
            for (i = 0; i < cbListAttributes.Items.Count; i++)
            {
                if (cbListAttributes.Items[i].Selected)
                {
                    reqSelected = true;
                    break;
                }
            }

            // Only test=2 skips the attribute check, so test requests may carry no attributes.
            if (System.Web.HttpContext.Current.Request.QueryString["test"] == null ||
                !System.Web.HttpContext.Current.Request.QueryString["test"].Equals("2"))
            {
                // if it is not  selected any attribute, the request just not be sent
                if (!reqSelected)
                {
                    // The alert script is put in as Label text. The handler then returns without
                    // building or sending any request.
                    Label error = new Label();
                    error.Text = "<script language='javascript'>" + Environment.NewLine +
                         "window.alert('Tem que seleccionar pelo menos um atributo!')</script>";
                    this.Page.Controls.Add(error);
                    return;
                }
            }
            // The names of the posted form fields come from configuration, not from the code.
            string samlRequestField = ConfigurationSettingsHelper.GetCriticalConfigSetting("samlRequestField");
            string relayStateField = ConfigurationSettingsHelper.GetCriticalConfigSetting("relayStateField");
            string countryField = ConfigurationSettingsHelper.GetCriticalConfigSetting("countryField");

            string htmlOutput = string.Empty;


            // SAML tests format pages
            if (System.Web.HttpContext.Current.Request.QueryString["test"] != null &&
                System.Web.HttpContext.Current.Request.QueryString["test"].Equals("2"))
            {
                // Sends the text left by GenerateRequest again, so the same request ID goes out
                // twice. If the box is empty, the next option is checked.
                if (CheckBoxSendTwice.Checked && !String.IsNullOrEmpty(TextBoxSAMLrequest.Text))
                {
                    htmlOutput = WebUtils.PreparePOSTForm(samlRequestField, relayStateField,
                                    countryField, TextBoxSAMLrequest.Text,
                                    "State information to be persisted across",
                                     countryList.SelectedValue,
                                     DropDownListCPEPSCountry.SelectedValue);
                }

                else if (CheckBoxNoSAMLv2Schema.Checked && !String.IsNullOrEmpty(TextBoxNotSAMLv2Schema.Text))
                {
                    // The pasted text is passed on unchanged, so it must already be in the form
                    // the receiver expects.
                    htmlOutput = WebUtils.PreparePOSTForm(samlRequestField, relayStateField,
                                    countryField, TextBoxNotSAMLv2Schema.Text,
                                    "State information to be persisted across",
                                    countryList.SelectedValue,
                                     DropDownListCPEPSCountry.SelectedValue);
                }

                else if (CheckBoxInvalidAttributes.Checked && !String.IsNullOrEmpty(TextBoxInvalidAttributes.Text))
                {
                    // Same as the previous branch, but with the invalid-attributes text box.
                    htmlOutput = WebUtils.PreparePOSTForm(samlRequestField, relayStateField,
                                    countryField, TextBoxInvalidAttributes.Text,
                                    "State information to be persisted across",
                                     countryList.SelectedValue,
                                     DropDownListCPEPSCountry.SelectedValue);
                }

                else
                {
                    // Used when test=2 is on but none of the pasted-request options has text.
                    String samlB64Request = GetSAMLRequestB64();
                    htmlOutput =
                        WebUtils.PreparePOSTForm(samlRequestField, relayStateField,
                                    countryField, samlB64Request,
                                    "State information to be persisted across",
                                     countryList.SelectedValue,
                                     DropDownListCPEPSCountry.SelectedValue
                                     );
                }
            }
            else //client's version
            {

                // Without test=2, a new request is always generated.
                String samlB64Request = GetSAMLRequestB64();
                htmlOutput =
                    WebUtils.PreparePOSTForm(samlRequestField, relayStateField,
                                    countryField, samlB64Request,
                                    "State information to be persisted across",
                                     countryList.SelectedValue,
                                     DropDownListCPEPSCountry.SelectedValue
                                     );
            }


            // Write HTML in the client
            LiteralControl lc = new LiteralControl(htmlOutput);



            // The generated HTML is added as a literal control, so it is rendered as part of this
            // page's response.
            this.Page.Controls.Add(lc);
        }

        /// <summary>
        /// The text box and the link that fills it are shown or hidden together.
        /// </summary>
        protected void CheckBoxSendTwice_CkeckedChanged(Object sender, EventArgs e)
        {
            TextBoxSAMLrequest.Visible = CheckBoxSendTwice.Checked;
            LinkButtonGenerateRequest.Visible = CheckBoxSendTwice.Checked;
        }

        protected void GenerateRequest(Object sender, EventArgs e)
        {
            // Stores a generated request so a later submit with "send twice" can send the same one
            // again.
            TextBoxSAMLrequest.Text = GetSAMLRequestB64();
        }


        protected void CheckBoxNoSAMLv2Schema_OnCheckedChanged(Object sender, EventArgs e)
        {
            // Shows the paste box that do_POST reads when this option is checked.
            TextBoxNotSAMLv2Schema.Visible = CheckBoxNoSAMLv2Schema.Checked;
        }

        protected void CheckBoxInvalidAttributes_OnCheckedChanged(Object sender, EventArgs e)
        {
            // Shows the paste box that do_POST reads when this option is checked.
            TextBoxInvalidAttributes.Visible = CheckBoxInvalidAttributes.Checked;
        }


        /// <summary>
        /// Turning on marks every attribute as both requested and required. Turning off clears only
        /// the required boxes and leaves the requests.
        /// </summary>
        protected void LinkButton1_Click(object sender, EventArgs e)
        {
            CitizenAttributes citizenAttributes = CitizenAttributes.Instance;
            // The flag flips on each click, whatever the boxes currently show. So after manual
            // edits, a click may clear the boxes when the user expected it to set them.
            reqAllMand= !reqAllMand;

            //foi pedido a todos os atributos que fossem obrigatorios
            foreach (int attrI in citizenAttributes.GetIds())
            {
                try
                {
                        if (reqAllMand)
                        {
                            cbListRequired.Items.FindByValue(attrI.ToString()).Selected = true;
                            cbListAttributes.Items.FindByValue(attrI.ToString()).Selected = true;
                        }
                        else
                        {
                            cbListRequired.Items.FindByValue(attrI.ToString()).Selected = false;
                        }
                }
                catch (Exception ex) { }
            }

        }
     

        /// <summary>
        /// Turning on requests every attribute. Turning off clears the required boxes as well,
        /// since a required mark without a request has no effect.
        /// </summary>
        protected void LinkButtonRequestAllAttr_Click(object sender, EventArgs e)
        {
            CitizenAttributes citizenAttributes = CitizenAttributes.Instance;
            // Same flip-per-click behaviour as reqAllMand, stored in ViewState.
            reqAll = !reqAll;
            //foi pedido a todos os atributos
            foreach (int attrI in citizenAttributes.GetIds())
            {
                try
                {
                    if (reqAll)
                        cbListAttributes.Items.FindByValue(attrI.ToString()).Selected = true;
                    else
                    {
                        cbListRequired.Items.FindByValue(attrI.ToString()).Selected = false;
                        cbListAttributes.Items.FindByValue(attrI.ToString()).Selected = false;
                    }
                }
                catch (Exception ex) { }
            }
        }


        /// <summary>
        /// Same effect as LinkButton1_Click, but it follows the checkbox state instead of a stored
        /// toggle.
        /// </summary>
        protected void CheckBoxAllRequired_CheckedChanged(object sender, EventArgs e)
        {
             CitizenAttributes citizenAttributes = CitizenAttributes.Instance;
     
            //foi pedido a todos os atributos que fossem obrigatorios
            foreach (int attrI in citizenAttributes.GetIds())
            {
                try
                {
                        // Checked marks each attribute requested and required. Unchecked clears
                        // only the required marks.
                        if (CheckBoxAllRequired.Checked)
                        {
                            cbListRequired.Items.FindByValue(attrI.ToString()).Selected = true;
                            cbListAttributes.Items.FindByValue(attrI.ToString()).Selected = true;
                        }
                        else
                        {
                            cbListRequired.Items.FindByValue(attrI.ToString()).Selected = false;
                        }
                }
                catch (Exception ex) { }
            }
        }

        /// <summary>
        /// Same effect as LinkButtonRequestAllAttr_Click, but it follows the checkbox state.
        /// </summary>
        protected void CheckBoxAllAttr_CheckedChanged(object sender, EventArgs e)
        {
             CitizenAttributes citizenAttributes = CitizenAttributes.Instance;
     
     
            //foi pedido a todos os atributos
            foreach (int attrI in citizenAttributes.GetIds())
            {
                try
                {
                    if (CheckBoxAllAttr.Checked)
                        cbListAttributes.Items.FindByValue(attrI.ToString()).Selected = true;
                    else
                    {
                        // The required mark is cleared too, so no required box is left without its
                        // attribute.
                        cbListRequired.Items.FindByValue(attrI.ToString()).Selected = false;
                        cbListAttributes.Items.FindByValue(attrI.ToString()).Selected = false;
                    }
                }
                catch (Exception ex) { }
            }
        }
    }
}
