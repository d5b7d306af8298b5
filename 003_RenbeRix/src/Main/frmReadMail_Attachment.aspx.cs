using System;
using System.IO;
using System.Web;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Compression.Zip;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using ZallaLio.RemoteInterface.Sharing;

namespace RenbeRix.Main
{
	/// <summary>
	/// Downloads an attachment of a message (folder, uid, partid, filename), or several (partids,
	/// comma separated) as one zip file named filename.
	/// </summary>
	public class frmReadMail_Attachment : CustomPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string folder = Request.QueryString["folder"] ?? "Inbox";
			bool shared;
			ShareAccess access;
			WebHelper.Current.VerifyAccess(SharingItem.Folder, folder, out shared, out access);

			string owner = WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain;
			uint uid = Request.QueryUInt("uid", uint.MaxValue);
			string fileName = Path.GetFileName(Request.QueryString["filename"] ?? "attachment");

			Response.Clear();
			Response.ContentType = "application/octet-stream";
			if (Request.QueryString["partids"] == null)
			{
				Response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
				Response.BinaryWrite(RemoteWrapper.GetMessagePart(Global.CurrentUser, owner, folder, uid, Request.QueryInt("partid", 0)).GetBytes());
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
							var part = RemoteWrapper.GetMessagePart(Global.CurrentUser, owner, folder, uid, int.Parse(partID));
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
