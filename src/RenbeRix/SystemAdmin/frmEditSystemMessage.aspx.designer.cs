namespace RenbeRix.SystemAdmin
{
    public partial class frmEditSystemMessage
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveIcon;
        protected global::EvbeDex.HyperControls.TextSetting MessageNameSetting;
        protected global::EvbeDex.HyperControls.TextSetting SenderName;
        protected global::EvbeDex.HyperControls.TextSetting SenderEmail;
        protected global::EvbeDex.HyperControls.TextSetting SubjectSetting;
        protected global::EvbeDex.Web.Controls.HtmlEditor ckeditor;
    }
}
