namespace eu.stork.sp
{
    public partial class WebForm2
    {
        protected global::System.Web.UI.WebControls.Literal SPVersionControl;
    }
}
