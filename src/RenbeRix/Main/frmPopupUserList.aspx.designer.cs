namespace RenbeRix.Main {
    
    
    public partial class frmPopupUserList
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon CancelTextImageButton;
        
        protected global::EvbeDex.Web.Controls.ButtonBarIcon OKImageButton;
        
        protected global::System.Web.UI.WebControls.HiddenField txtContents;
        
        protected global::System.Web.UI.UpdatePanel UP1;
        
        protected global::EvbeDex.HyperControls.HyperGrid HyperGrid1;
        
        protected global::System.Web.UI.WebControls.LinkButton btnSubmit;
    }
}
