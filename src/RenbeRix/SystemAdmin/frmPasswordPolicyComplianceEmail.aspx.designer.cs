namespace RenbeRix.SystemAdmin
{
    public partial class frmPasswordPolicyComplianceEmail
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon OKIcon;
        protected global::EvbeDex.Web.Controls.HtmlEditor ckeditor;
        protected global::EvbeDex.HyperControls.TextSetting txtFrom;
        protected global::EvbeDex.HyperControls.TextSetting txtTo;
        protected global::EvbeDex.HyperControls.TextSetting txtSubject;
    }
}
