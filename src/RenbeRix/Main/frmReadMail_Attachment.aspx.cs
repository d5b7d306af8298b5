using System;
using System.IO;
using System.Linq;
using System.Web;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.TNEF;
using EvbeDex.Compression.Zip;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.Sharing;

namespace RenbeRix.Main
{
	/// <summary>
	/// Downloads an attachment of a message (folder, uid, partid, filename), or several (partids,
	/// comma separated) as one zip file named filename. The message is an attached message saved
	/// in the mail processing folder with attached=true (attachfilename), an archive search's
	/// result with searchGuid (messageIndex), else a mailbox message; winmaildat=true takes the
	/// file of that name out of the part's winmail.dat.
	/// </summary>
	public class frmReadMail_Attachment : CustomPage
	{
		private string folder, owner, searchGuid;
		private uint uid;

		private MessagePartData GetPart(int partID)
		{
			if (Request.QueryString["attached"] == "true")
				return RenbeRix.HelperClasses.Misc.ReadMessageHelper.GetAttachedMessagePart(partID, Request.QueryString["attachfilename"]);
			if (!string.IsNullOrEmpty(searchGuid))
				return RemoteWrapper.GetMessageArchiveMessagePart(Global.CurrentUser, searchGuid, Request.QueryInt("messageIndex", 0), partID);
			return RemoteWrapper.GetMessagePart(Global.CurrentUser, owner, folder, uid, partID);
		}

		private byte[] GetFile(int partID, string fileName)
		{
			byte[] bytes = GetPart(partID).GetBytes();
			if (Request.QueryString["winmaildat"] != "true")
				return bytes;
			TnefAttachment file = TnefFile.ParseFromWinmailData(bytes).Attachments.FirstOrDefault(a => a.IsValid && a.FileName == fileName);
			return file != null ? file.Data : bytes;
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			folder = Request.QueryString["folder"] ?? "Inbox";
			searchGuid = Request.QueryString["searchGuid"];
			if (Request.QueryString["attached"] != "true" && string.IsNullOrEmpty(searchGuid))
			{
				bool shared;
				ShareAccess access;
				WebHelper.Current.VerifyAccess(SharingItem.Folder, folder, out shared, out access);
				owner = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
			}

			uid = Request.QueryUInt("uid", uint.MaxValue);
			string fileName = Path.GetFileName(Request.QueryString["filename"] ?? "attachment");

			Response.Clear();
			Response.ContentType = "application/octet-stream";
			if (Request.QueryString["partids"] == null)
			{
				Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
				Response.BinaryWrite(GetFile(Request.QueryInt("partid", 0), fileName));
			}
			else
			{
				Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + ".zip\"");
				using (MemoryStream buffer = new MemoryStream())
				{
					using (ZipOutputStream zip = new ZipOutputStream(buffer))
					{
						foreach (string partID in Request.QueryString["partids"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
						{
							var part = GetPart(int.Parse(partID));
							zip.PutNextEntry(new ZipEntry(Path.GetFileName(part.fileName.Length > 0 ? part.fileName : partID)));
							byte[] bytes = part.GetBytes();
							zip.Write(bytes, 0, bytes.Length);
						}
					}
					Response.BinaryWrite(buffer.ToArray());
				}
			}
			Response.End();
		}
	}
}
