namespace RenbeRix.Main
{
	public partial class frmMessageRetrieval
	{
		protected global::System.Web.UI.UpdatePanel UpdatePanel1;

		protected global::EvbeDex.Web.WebControls.MenuBar menuRetrieval;

		protected global::EvbeDex.Web.WebControls.MenuItem btnSave;

		protected global::EvbeDex.Web.WebControls.MenuItem btnTest;

		protected global::EvbeDex.Web.WebControls.MenuItem btnCancel;

		protected global::System.Web.UI.UpdatePanel UpdatePanel2;

		protected global::EvbeDex.HyperControls.SettingsContainer tblPopRetrievalSettings;

		protected global::EvbeDex.HyperControls.DropDownSetting ddRetrievalType;

		protected global::EvbeDex.HyperControls.TextSetting txtServerAddress;

		protected global::EvbeDex.HyperControls.NumberSetting txtPort;

		protected global::EvbeDex.HyperControls.TextSetting txtUserName;

		protected global::EvbeDex.HyperControls.PasswordSetting txtPassword;

		protected global::EvbeDex.HyperControls.DropDownSetting ddRetrievalMethod;

		protected global::EvbeDex.HyperControls.DropDownSetting ddFolderTransferType;

		protected global::EvbeDex.HyperControls.DropDownSetting ddFolders;

		protected global::EvbeDex.HyperControls.CheckBoxSetting chkApopAuthentication;

		protected global::EvbeDex.HyperControls.CheckBoxSetting chkLeaveMessageOnServer;

		protected global::EvbeDex.HyperControls.CheckBoxSetting chkUseSSL;

		protected global::EvbeDex.HyperControls.CheckBoxSetting chkEnableSpamFilter;

		protected global::EvbeDex.HyperControls.CheckBoxSetting chkEnableSpamFilterInboxOnly;
	}
}
