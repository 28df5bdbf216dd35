namespace eu.stork.sp
{
    public partial class _Default
    {
        protected global::System.Web.UI.WebControls.Localize LblPageTitle;

        protected global::System.Web.UI.WebControls.Label LblDefaultPageTitle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label LblTitle;

        protected global::System.Web.UI.WebControls.Label LblSPEPSCountry;

        protected global::System.Web.UI.WebControls.DropDownList countryList;

        protected global::System.Web.UI.WebControls.Label LblCPEPSCountry;

        protected global::System.Web.UI.WebControls.DropDownList DropDownListCPEPSCountry;

        protected global::System.Web.UI.WebControls.Label LblProviderName;

        protected global::System.Web.UI.WebControls.TextBox TextBoxProviderName;

        protected global::System.Web.UI.WebControls.Label LabelQAALevel;

        protected global::System.Web.UI.WebControls.TextBox TextBoxQAALevel;

        protected global::System.Web.UI.WebControls.Label LblIssuer;

        protected global::System.Web.UI.WebControls.TextBox TextBoxSAMLIssuer;

        protected global::System.Web.UI.WebControls.Label LblReturnURL;

        protected global::System.Web.UI.WebControls.TextBox TextBoxReturnURL;

        protected global::System.Web.UI.WebControls.Label LblAttrs;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllAttr;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllRequired;

        protected global::System.Web.UI.WebControls.CheckBoxList cbListAttributes;

        protected global::System.Web.UI.WebControls.CheckBoxList cbListRequired;

        protected global::System.Web.UI.WebControls.Table TableSAMLTests;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxXMLMalFormed;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxSendTwice;

        protected global::System.Web.UI.WebControls.LinkButton LinkButtonGenerateRequest;

        protected global::System.Web.UI.WebControls.TextBox TextBoxSAMLrequest;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxChangeDestination;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxChangeSignedContent;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxNoSAMLv2Schema;

        protected global::System.Web.UI.WebControls.TextBox TextBoxNotSAMLv2Schema;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxInvalidAttributes;

        protected global::System.Web.UI.WebControls.TextBox TextBoxInvalidAttributes;

        protected global::System.Web.UI.WebControls.Button btnPOST;
    }
}
