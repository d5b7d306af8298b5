namespace RenbeRix.Mobile
{
    public partial class ViewNote
    {
        protected global::System.Web.UI.WebControls.Label lblHeaderTitle;

        protected global::System.Web.UI.WebControls.HiddenField NavHistory;

        protected global::System.Web.UI.WebControls.HiddenField NoteParameters;

        protected global::System.Web.UI.ScriptManager ScriptManager1;

        protected global::System.Web.UI.WebControls.Literal ltrlNoteView;
    }
}
