namespace RenbeRix.DomainAdmin
{
    public partial class frmAliasCatchAll
    {
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
        protected EvbeDex.HyperControls.DropDownSetting CatchAllDropDown;
    }
}
