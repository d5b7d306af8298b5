namespace RenbeRix.DomainAdmin
{
	public partial class frmListSubscriberUpload
	{
		protected EvbeDex.Web.Controls.ButtonBarIcon CancelButton;
		protected EvbeDex.Web.Controls.ButtonBarIcon UploadButton;
		protected RenbeRix.UserControls.FileUploader FileUploader;
	}
}
