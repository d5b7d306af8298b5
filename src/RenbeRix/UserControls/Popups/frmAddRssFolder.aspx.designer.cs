namespace RenbeRix.UserControls.Popups
{
    public partial class frmAddRssFolder
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveButton;
        protected EvbeDex.HyperControls.DropDownSetting ddFolders;
        protected EvbeDex.HyperControls.TextSetting lblOldFolderName;
        protected EvbeDex.HyperControls.TextSetting txtFolderName;
    }
}
