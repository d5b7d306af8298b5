using System;
using System.Web;
using EvbeDex.MasterPages.V5;
using EvbeDex.Web.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Common.ExtensionMethods;
using RenbeRix.UserControls;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.Sharing;
using ReadMessageHelper = RenbeRix.HelperClasses.Misc.ReadMessageHelper;

namespace RenbeRix.Main
{
	/// <summary>
	/// A message read in the list's preview pane (mode=preview) or on its own: its headers (the
	/// InnerPreview master's header lines), body, attachments, and the reply and forward buttons.
	/// Opening it marks it read.
	/// </summary>
	public class frmMessage : CustomPage
	{
		protected MenuBar menuMessage;
		protected MenuItem btnReply;
		protected MenuItem btnReplyAll;
		protected MenuItem btnForward;
		protected MenuItem btnEdit;
		protected AttachmentList AttachmentList1;
		protected MessageContents MessageContents;
		protected EventInvitation EventInvitation1;

		private bool IsShared;

		string Folder
		{
			get { return Request.QueryString["folder"] ?? "Inbox"; }
		}

		uint MessageID
		{
			get { return Request.QueryUInt("messageid", uint.MaxValue); }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			InnerPreview masterPage = Master as InnerPreview;
			if (masterPage != null)
				masterPage.NotAPreview = Request.QueryString["mode"] != "preview";

			// The spool page opens a queued message here by its file and spool folder (system admin only).
			string spoolMessage = Request.QueryString["spoolmessage"];
			bool isSpool = !string.IsNullOrEmpty(spoolMessage);
			if (isSpool && Global.CurrentAdmin == null)
				throw new HttpException(403, "Spool messages are shown to the system administrator only.");
			// An archive search's result (MessageArchiveSearchGuid, MessageIndex) is read from the
			// archive, not from a mailbox folder.
			string searchGuid = Request.QueryString["MessageArchiveSearchGuid"];
			bool archived = !string.IsNullOrEmpty(searchGuid);
			string owner = "";
			MessageData message;
			if (isSpool)
				message = RemoteWrapper.GetSpoolMessage(Global.CurrentAdmin, spoolMessage, Request.QueryString["spoolpath"]);
			else if (archived)
				message = RemoteWrapper.GetMessageArchiveMessageData(Global.CurrentUser, searchGuid, Request.QueryInt("MessageIndex", 0));
			else
			{
				ShareAccess access;
				WebHelper.Current.VerifyAccess(SharingItem.Folder, Folder, out IsShared, out access);
				owner = WebHelper.Current.ResourceOwnerUsername;
				message = RemoteWrapper.GetMessage(Global.CurrentUser, owner + "@" + Global.CurrentUser.Domain, HttpUtility.UrlDecode(Folder), MessageID, true);
			}
			Title = message.subject;
			btnEdit.Visible = Folder.Equals("drafts", StringComparison.OrdinalIgnoreCase);
			menuMessage.Visible = AttachmentList1.Visible = !isSpool;
			ReadMessageHelper.GenerateHeader(new ReadMessageHelper.GenerateHeaderParams(this, message, btnReply, btnReplyAll, btnForward, btnEdit, Folder, MessageID, owner, IsShared, Request.QueryString["rowNumber"] ?? "0", isSpool, Request.QueryString["mode"] == "preview", archived));

			MessageContents.Message = message;
			MessageContents.IsUTF8 = message.isUTF8;
			MessageContents.FolderName = Folder;
			MessageContents.MessageID = MessageID;
			MessageContents.ResourceOwnerUsername = owner;
			MessageContents.MessageType = Request.QueryString["view"] ?? "html";
			MessageContents.LoadMessage();

			AttachmentList1.msg = message;
			AttachmentList1.FolderName = Folder;

			// The invitation panel shows only for a message that carries an iCalendar part.
			EventInvitation1.msg = message;
			EventInvitation1.FolderName = Folder;
			EventInvitation1.Visible = message.FindCalendarSubPart(message.mainPart) != null;
		}
	}
}
