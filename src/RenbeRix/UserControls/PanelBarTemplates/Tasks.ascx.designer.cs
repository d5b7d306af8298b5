namespace RenbeRix.UserControls.PanelBarTemplates {
    
    
    public partial class Tasks {
        
        /// <summary>
        /// HeaderText control.
        /// </summary>
        protected global::System.Web.UI.WebControls.Literal HeaderText;
        
        /// <summary>
        /// menuTasks control.
        /// </summary>
        protected global::EvbeDex.HyperControls.HyperMenu menuTasks;
        
        /// <summary>
        /// menuGlobalNew control.
        /// </summary>
        protected global::EvbeDex.HyperControls.HyperMenuItem menuGlobalNew;
        
        /// <summary>
        /// treeTask control.
        /// </summary>
        protected global::EvbeDex.HyperControls.HyperTreeView treeTask;
        
        /// <summary>
        /// Footer control.
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Footer;
        
        /// <summary>
        /// ScriptBlock1 control.
        /// </summary>
        protected global::EvbeDex.Web.Controls.ScriptBlock ScriptBlock1;
    }
}
