/*
 * Shows the outcome of a SAML response that ResponseHandler stored in the session. The response is
 * taken from the session and the whole session is cleared at once, so a reload shows the
 * session-expired message. Otherwise the page shows one of three things: an error description,
 * status details, or a table of returned attributes. Texts come from local resources, and values
 * taken from the response are HTML-encoded.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using eu.stork.peps.auth.commons;
using eu.stork.peps.auth.engine;


namespace eu.stork.sp
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The cast of a missing key gives null, which selects the session-expired branch.
            SAMLResponse pepsRes = (SAMLResponse)Session["clientRsp"];
            // Clears every session item, not just the response, before anything is shown.
            Session.Clear();
            if (pepsRes == null)
            {
                Label noSession = new Label();
                noSession.Text = "<br/><br/><br/><br/><h3>" + GetLocalResourceObject("LblSessionExpired").ToString() + "</h3><br/>";
                attributeList.Controls.Add(noSession);
            }
            else if (pepsRes.ErrorCode != 0 || pepsRes.StatusCode > 0 || pepsRes.StatusCode != 0 )
            {
                Label msgFailed = new Label();
                msgFailed.Text = "<br/><br/><h2>"+GetLocalResourceObject("LblLoginFailed").ToString()+"</h2><br/>";
                attributeList.Controls.Add(msgFailed);
                // An error code is shown with its description from SAMLConstants, and the method
                // returns, so no status details appear.
                if (pepsRes.ErrorCode != 0)
                {
                    string errorMessage = SAMLConstants.ErrorCodes.GetErrorDescription(pepsRes.ErrorCode);
                    Label error = new Label();
                    error.Text += "<span id='title'>" + GetLocalResourceObject("LblError").ToString() + "</span>" + errorMessage + "<br/>";
                    attributeList.Controls.Add(error);
                    return;
                }
                else if(pepsRes.StatusCode > 0 )
                {
                    Label statusCode = new Label();
                    // Status strings from the response are HTML-encoded before being put into the
                    // markup.
                    statusCode.Text += "<span id='title'>" + GetLocalResourceObject("LblStatusError").ToString() + "</span>" + HttpUtility.HtmlEncode(pepsRes.StatusCodeStr) + "<br/>";
                    attributeList.Controls.Add(statusCode);
                }
                if (pepsRes.StatusCode != 0)
                {
                    
                    // The sub-status and message appear only when a status message is present.
                    if (pepsRes.StatusMessage != null)
                    {
                             Label subStatusCode = new Label();
                             subStatusCode.Text += "<span id='title'>" + GetLocalResourceObject("LblSubStatusError").ToString() + "</span>" + HttpUtility.HtmlEncode(pepsRes.SubStatusCodeStr) + "<br/>";
                             subStatusCode.Text += "<span id='title'>" + GetLocalResourceObject("LblMessageError").ToString() + "</span>" +  HttpUtility.HtmlEncode(pepsRes.StatusMessage) + "<br/>";
                            attributeList.Controls.Add(subStatusCode);
                    }
                }
            }


            else
            {
                Label reqAtts = new Label();
                // The table header is built once. Each loop pass appends one row per returned
                // attribute to the same label text.
                reqAtts.Text = "<br/></br><h2>"+GetLocalResourceObject("LblLoginSucceeded").ToString()+"</h2><div id='space'></div><h2>" + GetLocalResourceObject("LblRequestedData").ToString() + "</h2><div id='space'></div><table class='tabla' colpadding=4><tbody><tr class='filatit'><th>"+GetLocalResourceObject("LblAttributeName").ToString()+"</th><th>"+GetLocalResourceObject("LblAttributeValue").ToString()+"</th><th>"+GetLocalResourceObject("LblAttributeStatus").ToString()+"</th></tr>";



                foreach (int attrId in pepsRes.GetAttributeIds())
                {
                  
                    // A complex value is shown as its key=value pairs, one per line, in a single
                    // cell.
                    if (pepsRes.isAttributeComplex(attrId))
                    {
                        Dictionary<string, string> cA = pepsRes.GetAttributeComplexValue(attrId);
                        // Friendly names come from CitizenAttributes and are not encoded. Only
                        // values taken from the response are encoded.
                        reqAtts.Text += "<tr class='filaresult'><td>" + CitizenAttributes.Instance.GetFriendlyName(attrId) + "</td><td>";
                        foreach (string key in cA.Keys)
                        {
                            reqAtts.Text += HttpUtility.HtmlEncode(key) + "=" + HttpUtility.HtmlEncode(cA[key]) + "<br/>";
                        }
                        reqAtts.Text += "</td><td>";
                        reqAtts.Text += HttpUtility.HtmlEncode(pepsRes.GetAttributeStatusStr(attrId)) + "</td></tr>";

                    }
                    else
                        reqAtts.Text += "<tr><td>" + CitizenAttributes.Instance.GetFriendlyName(attrId) + "</td><td>" + HttpUtility.HtmlEncode(pepsRes.GetAttributeValue(attrId)) + "</td><td>" + HttpUtility.HtmlEncode(pepsRes.GetAttributeStatusStr(attrId)) + "</td></tr>";

                }

                reqAtts.Text += "</Table>";
                // The whole table goes into the placeholder as one label.
                attributeList.Controls.Add(reqAtts);

            }

             


        }
    }
}
