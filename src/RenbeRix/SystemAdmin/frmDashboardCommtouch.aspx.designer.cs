namespace RenbeRix.SystemAdmin
{
    public partial class frmDashboardCommtouch
    {
        protected global::EvbeDex.HyperControls.HyperTabStrip TabStrip1;
        protected global::EvbeDex.HyperControls.HyperTabItem OutbreakTab;
        protected global::EvbeDex.HyperControls.HyperTabItem SenderTab;
        protected global::EvbeDex.HyperControls.HyperTabItem RecentSpamTab;
        protected global::EvbeDex.HyperControls.HyperTabItem TopPhishingTab;
        protected global::System.Web.UI.WebControls.Literal CommtouchInfoLiteral;
        protected global::EvbeDex.HyperControls.HyperMultiPage MP1;
        protected global::EvbeDex.HyperControls.HyperPageView OutbreakView;
        protected global::EvbeDex.HyperControls.SettingsContainer OutbreakContainer;
        protected global::EvbeDex.HyperControls.SettingsHeader serverStatus;
        protected global::EvbeDex.HyperControls.ExtensibleSetting OutbreakFrameRow;
        protected global::System.Web.UI.WebControls.TableCell OutbreakFrameCell;
        protected global::EvbeDex.HyperControls.HyperPageView SenderView;
        protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer1;
        protected global::EvbeDex.HyperControls.SettingsHeader SettingsHeader1;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ExtensibleSetting1;
        protected global::System.Web.UI.WebControls.TableCell TableCell1;
        protected global::EvbeDex.HyperControls.SettingsHeader SettingsHeader2;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ExtensibleSetting4;
        protected global::System.Web.UI.WebControls.TableCell TableCell4;
        protected global::EvbeDex.HyperControls.HyperPageView RecentSpamView;
        protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer2;
        protected global::EvbeDex.HyperControls.SettingsHeader SettingsHeader3;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ExtensibleSetting2;
        protected global::System.Web.UI.WebControls.TableCell TableCell2;
        protected global::EvbeDex.HyperControls.SettingsHeader SettingsHeader5;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ExtensibleSetting5;
        protected global::System.Web.UI.WebControls.TableCell TableCell5;
        protected global::EvbeDex.HyperControls.HyperPageView TopPhishingView;
        protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer3;
        protected global::EvbeDex.HyperControls.SettingsHeader SettingsHeader4;
        protected global::EvbeDex.HyperControls.ExtensibleSetting ExtensibleSetting3;
        protected global::System.Web.UI.WebControls.TableCell TableCell3;
    }
}
