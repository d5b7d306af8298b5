namespace RenbeRix.Main
{
    public partial class frmSignatures
    {
        protected global::EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected global::EvbeDex.HyperControls.HyperTabItem tabSignatureGrid;
        protected global::EvbeDex.HyperControls.HyperGrid grdSignatures;
        protected global::EvbeDex.Web.WebControls.MenuContext contextMenuSignatures;
        protected global::EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected global::EvbeDex.Web.WebControls.MenuItem btnSave;
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected global::EvbeDex.HyperControls.SettingsContainer scUserSignatures;
        protected global::EvbeDex.HyperControls.SettingsContainer scDomainSignatures;
        protected global::EvbeDex.HyperControls.DropDownSetting lstUserPrimarySignature;
        protected global::EvbeDex.HyperControls.DropDownCheckBoxSetting lstDomainPrimarySignature;
    }
}
