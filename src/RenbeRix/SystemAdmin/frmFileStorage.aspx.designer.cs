namespace RenbeRix.SystemAdmin
{
    public partial class frmFileStorage
    {
        protected global::EvbeDex.Web.WebControls.MenuBar menuFileStorage;
        protected global::EvbeDex.Web.WebControls.MenuItem btnSave;
        protected global::EvbeDex.Web.WebControls.MenuItem GroupOne;
        protected global::EvbeDex.Web.WebControls.MenuItem btnNew;
        protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected global::EvbeDex.Web.WebControls.MenuContext contextMenuFileStorage;
        protected global::EvbeDex.HyperControls.HyperTabStrip Tabs;
        protected global::EvbeDex.HyperControls.HyperTabItem OptionsTab;
        protected global::EvbeDex.HyperControls.HyperTabItem BlacklistTab;
        protected global::EvbeDex.HyperControls.HyperMultiPage MultiPage;
        protected global::EvbeDex.HyperControls.HyperPageView pvOptions;
        protected global::EvbeDex.HyperControls.SettingsContainer OptionsContainer;
        protected global::EvbeDex.HyperControls.NumberCheckBoxSetting MaxFileSize;
        protected global::EvbeDex.HyperControls.TextCheckBoxSetting OverrideUrl;
        protected global::EvbeDex.HyperControls.HyperPageView pvBlackList;
        protected global::EvbeDex.HyperControls.HyperGrid BlackListGrid;
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    }
}
