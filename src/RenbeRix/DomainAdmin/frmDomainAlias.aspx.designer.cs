namespace RenbeRix.DomainAdmin
{
    public partial class frmDomainAlias
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected global::EvbeDex.HyperControls.SettingsContainer tblAdd;
        protected global::EvbeDex.HyperControls.TextSetting EditAliasName;
        protected global::EvbeDex.HyperControls.TextSetting PointsToLabel;
        protected global::EvbeDex.HyperControls.CheckBoxSetting EditCheckMx;
    }
}
