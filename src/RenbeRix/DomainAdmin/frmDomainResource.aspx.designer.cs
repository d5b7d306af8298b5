namespace RenbeRix.DomainAdmin
{
	public partial class frmDomainResource
	{
		protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected global::EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
		protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
		protected global::EvbeDex.HyperControls.TextSetting txtName;
		protected global::EvbeDex.HyperControls.DropDownSetting ddType;
		protected global::EvbeDex.HyperControls.CheckBoxSetting cbIsRoom;
	}
}
