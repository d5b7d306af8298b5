namespace RenbeRix.SystemAdmin
{
    public partial class frmAddGatewayIP
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected global::EvbeDex.HyperControls.IPSetting AddIPAddress;
        protected global::EvbeDex.HyperControls.TextSetting lblOr;
        protected global::EvbeDex.HyperControls.IPSettingRange AddIPRange;
        protected global::EvbeDex.HyperControls.TextSetting lblEmptyLine;
        protected global::EvbeDex.HyperControls.TextSetting txtDescription;
    }
}
