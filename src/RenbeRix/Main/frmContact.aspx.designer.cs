namespace RenbeRix.Main
{
    public partial class frmContact
    {
        protected EvbeDex.Web.WebControls.MenuBar menuContact;
        protected EvbeDex.Web.WebControls.MenuItem btnSave;
        protected EvbeDex.Web.WebControls.MenuItem btnDownload;
        protected EvbeDex.Web.WebControls.MenuItem btnCategories;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSavePopup;
        protected RenbeRix.UserControls.ContactInfo wucContactInfo;
        protected EvbeDex.HyperControls.HyperTabStrip TabStrip;
        protected EvbeDex.HyperControls.HyperTabItem Tab1;
        protected EvbeDex.HyperControls.HyperTabItem Tab2;
        protected EvbeDex.HyperControls.HyperTabItem Tab3;
        protected EvbeDex.HyperControls.HyperTabItem Tab5;
        protected EvbeDex.HyperControls.HyperTabItem Tab4;
    }
}
