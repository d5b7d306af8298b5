namespace RenbeRix.UserControls.Popups
{
    public partial class frmDeviceSync
    {
        protected global::EvbeDex.HyperControls.HyperTabStrip tabStrip;
        protected global::EvbeDex.HyperControls.HyperTabItem tabMobile;
        protected global::EvbeDex.HyperControls.HyperTabItem tabDesktop;
        protected global::EvbeDex.HyperControls.HyperTabItem tabActive;
        protected global::EvbeDex.HyperControls.HyperMultiPage MP1;
        protected global::EvbeDex.HyperControls.HyperPageView pvMobile;
        protected global::EvbeDex.HyperControls.HyperSplitter splitter1;
        protected global::EvbeDex.HyperControls.HyperPane paneMobileDevices;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divMobileDevices;
        protected global::System.Web.UI.WebControls.HiddenField hfMobileDeviceID;
        protected global::EvbeDex.HyperControls.HyperPane paneMobileDescription;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Literal litMobileDeviceInfo;
        protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
        protected global::EvbeDex.HyperControls.HyperPageView pvDesktop;
        protected global::EvbeDex.HyperControls.HyperSplitter splitter2;
        protected global::EvbeDex.HyperControls.HyperPane paneDesktopDevices;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divDesktopDevices;
        protected global::System.Web.UI.WebControls.HiddenField hfDesktopDeviceID;
        protected global::EvbeDex.HyperControls.HyperPane paneDesktopDescription;
        protected global::System.Web.UI.UpdatePanel UpdatePanel2;
        protected global::System.Web.UI.WebControls.Literal litDesktopDeviceInfo;
        protected global::EvbeDex.HyperControls.HyperPageView pvActive;
        protected global::System.Web.UI.UpdatePanel divPanel;
        protected global::EvbeDex.HyperControls.HyperGrid grdActiveDevices;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoDevicesDiv;
        protected global::EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
        protected global::EvbeDex.Web.Controls.GlobalizedCheckbox chkShowAtLogin;
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected global::EvbeDex.Web.Controls.ButtonBarDeleteIcon btnDelete;
        protected global::EvbeDex.Web.Controls.ButtonBarEditIcon btnEdit;
    }
}
