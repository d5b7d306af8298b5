namespace RenbeRix.SystemAdmin
{
    public partial class frmSmtpAuthBypassAdd
    {
        protected global::EvbeDex.HyperControls.IPSetting AddIPAddress;
        protected global::EvbeDex.HyperControls.IPSettingRange AddIPRange;
        protected global::EvbeDex.HyperControls.TextSetting txtDescription;
    }
}
