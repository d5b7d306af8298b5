namespace RenbeRix.Main
{
    public partial class frmPopupSelectServiceAdd
    {
        protected global::System.Web.UI.UpdatePanel PublishSettingsUpdatePanel;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CloseButton;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor googleDriveLink;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel2;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor dropboxLink;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel1;
        protected global::System.Web.UI.HtmlControls.HtmlAnchor A1;
        protected global::EvbeDex.Web.Controls.GlobalizedLabel GlobalizedLabel3;
    }
}
