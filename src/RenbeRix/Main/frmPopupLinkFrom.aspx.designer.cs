namespace RenbeRix.Main
{
    public partial class frmPopupLinkFrom
    {
        protected global::System.Web.UI.UpdatePanel PublishSettingsUpdatePanel;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CloseButton;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl htmlProviders;
    }
}
