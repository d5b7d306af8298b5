namespace RenbeRix.UserControls.Popups
{
    public partial class frmAddFileStorageFolder
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
        protected System.Web.UI.UpdatePanel UpdatePanel1;
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected EvbeDex.HyperControls.DropDownSetting ddFolders;
        protected EvbeDex.HyperControls.TextSetting lblOldFolderName;
        protected EvbeDex.HyperControls.TextSetting txtFolderName;
    }
}
