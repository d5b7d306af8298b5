namespace RenbeRix.Main
{
    public partial class frmNoteView
    {
        protected global::EvbeDex.Web.WebControls.MenuBar menuViewContact;

        protected global::EvbeDex.Web.WebControls.MenuItem btnEdit;

        protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;

        protected global::EvbeDex.Web.Controls.TiledItem tiledDetails;

        protected global::EvbeDex.Web.Controls.TiledItem tiledCategories;

        protected global::System.Web.UI.WebControls.Literal noteHeader;

        protected global::System.Web.UI.WebControls.Literal noteContent;

        protected global::System.Web.UI.WebControls.LinkButton lnkUpdate;
    }
}
