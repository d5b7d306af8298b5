namespace RenbeRix.SystemAdmin
{
    public partial class frmSpoolPreview
    {
        protected global::System.Web.UI.WebControls.Literal litReport;
    }
}
