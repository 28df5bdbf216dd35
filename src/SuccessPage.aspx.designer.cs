namespace eu.stork.sp
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.WebControls.Localize LblPageTitle;

        protected global::System.Web.UI.WebControls.Label LblSuccessTitle;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.PlaceHolder attributeList;

        protected global::System.Web.UI.WebControls.Localize Localize1;
    }
}
