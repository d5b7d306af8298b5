namespace RenbeRix.Main.Syncs
{
	public partial class frmEWSSync
	{
		protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;

		protected global::EvbeDex.HyperControls.TextSetting txtName;

		protected global::EvbeDex.HyperControls.TextSetting txtType;

		protected global::EvbeDex.HyperControls.TextSetting lblLastSync;
	}
}
