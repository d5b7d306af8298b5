namespace RenbeRix.Main
{
    public partial class frmPopupDropbox
    {
        protected global::System.Web.UI.UpdatePanel PublishSettingsUpdatePanel;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CloseButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon OkButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon RefreshBtn;
        protected global::System.Web.UI.UpdatePanel GridUpdatePanel;
        protected global::System.Web.UI.WebControls.HiddenField hiddenField3;
        protected global::System.Web.UI.WebControls.HiddenField hiddenField2;
        protected global::System.Web.UI.WebControls.HiddenField hiddenField;
        protected global::EvbeDex.Web.Controls.WarningMessage dropboxWarn;
        protected global::EvbeDex.HyperControls.HyperTreeView tree;
    }
}
