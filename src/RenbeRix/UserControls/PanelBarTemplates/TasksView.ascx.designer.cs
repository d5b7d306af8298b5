namespace RenbeRix.UserControls.PanelBarTemplates
{
	public partial class TasksView
	{
		protected global::EvbeDex.Web.WebControls.MenuBar menuTasksSourceTitle;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSource;
		protected global::System.Web.UI.WebControls.Label lblCount;
		protected global::EvbeDex.Web.WebControls.MenuBar menuTasks;
		protected global::EvbeDex.Web.WebControls.MenuItem btnNewTask;
		protected global::EvbeDex.Web.WebControls.MenuItem btnDelete;
		protected global::EvbeDex.Web.WebControls.MenuItem menuActions;
		protected global::EvbeDex.Web.WebControls.MenuItem menuSelectAll;
		protected global::EvbeDex.Web.WebControls.MenuItem menuDelete;
		protected global::EvbeDex.Web.WebControls.MenuItem menuAddToOutlook;
		protected global::EvbeDex.Web.WebControls.MenuItem menuView;
		protected global::EvbeDex.Web.WebControls.MenuItem menuFilter;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksFilterCategory;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksFilterCompleted;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksFilterIncomplete;
		protected global::EvbeDex.Web.WebControls.MenuItem menuSep2;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksFilterClear;
		protected global::EvbeDex.Web.WebControls.MenuItem menuSort;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSortAsc;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSortDesc;
		protected global::EvbeDex.Web.WebControls.MenuItem menuSep1;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSortText;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSortDue;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSortPercent;
		protected global::EvbeDex.Web.WebControls.MenuItem menuTasksSortPriority;
		protected global::EvbeDex.Web.WebControls.MenuItem menuViewSeparator;
		protected global::EvbeDex.Web.WebControls.MenuItem menuColumns;
		protected global::EvbeDex.Web.WebControls.MenuItem menuOverlay;
		protected global::EvbeDex.Web.WebControls.MenuContext contextTasks;
		protected SearchBar searchBarTasks;
		protected global::System.Web.UI.WebControls.LinkButton lnkFilter;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ShareInfo;
		protected global::System.Web.UI.WebControls.HiddenField hfCatFilter;
		protected global::EvbeDex.HyperControls.SuperHyperGrid grdTasks;
		protected global::EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;
	}
}
