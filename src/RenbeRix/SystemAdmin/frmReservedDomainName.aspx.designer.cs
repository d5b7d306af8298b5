namespace RenbeRix.SystemAdmin
{
    public partial class frmReservedDomainName
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected global::EvbeDex.HyperControls.TextSetting txtName;
        protected global::EvbeDex.HyperControls.MultiLineTextSetting txtNames;
    }
}
