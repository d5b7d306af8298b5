namespace RenbeRix.UserControls
{
    public partial class SyncDevice
    {
        protected global::System.Web.UI.WebControls.Label lblDeviceName;

        protected global::System.Web.UI.WebControls.Image imgDevice;
    }
}
