#pragma warning disable 1591

namespace RenbeRix.Main {
    public partial class frmFolderAutoClean {
        protected EvbeDex.Web.WebControls.MenuBar menuFolderAutoClean;
        
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        
        protected EvbeDex.Web.WebControls.MenuItem groupGridBtns;
        
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        
        protected EvbeDex.Web.WebControls.MenuContext contextAutoClean;
        
        protected global::System.Web.UI.UpdatePanel Update2;
        
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        
        protected EvbeDex.HyperControls.HyperTabItem FoldersTab;
        
        protected global::System.Web.UI.UpdatePanel UPStripContent;
        
        protected EvbeDex.HyperControls.HyperMultiPage MP1;
        
        protected EvbeDex.HyperControls.HyperPageView OptionsTab;
        
        protected EvbeDex.HyperControls.SettingsContainer SettingsLocked;
        
        protected EvbeDex.HyperControls.SettingsHeader trSettingsLabel;
        
        protected EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        
        protected EvbeDex.HyperControls.RadioSetting OverrideOffRadio;
        
        protected EvbeDex.HyperControls.RadioSetting OverrideOnRadio;
        
        protected EvbeDex.HyperControls.CheckBoxSetting chkAllowUserOverride;
        
        protected EvbeDex.HyperControls.HyperPageView SetupTab;
        
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
        
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    }
}
#pragma warning restore 1591
