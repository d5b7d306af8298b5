namespace RenbeRix.Main
{
    public partial class frmMessageAddresses
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon OKImageButton;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon AddContactButton;

        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
    }
}
