namespace RenbeRix.Mobile
{
	/// <summary>
	/// The attachment that ViewMessage links (folder, uid, partid, filename, user, winmaildat):
	/// that part of that message, downloaded as the read-message page's attachments are.
	/// </summary>
	public class MobileAttachment : RenbeRix.Main.frmReadMail_Attachment
	{
	}
}
