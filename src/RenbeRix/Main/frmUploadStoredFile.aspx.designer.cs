namespace RenbeRix.Main {
    
    
    public partial class frmUploadStoredFile
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon DoneButton;
        
        protected global::RenbeRix.UserControls.FlashFileUpload FlashFileUploader;

    }
}
