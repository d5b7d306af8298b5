/*
 * Receives file uploads from a Plupload client, whole or in chunks, and appends them to temporary
 * files under App_Data/Temp. The first chunk creates a new temp file and registers its
 * AttachmentFileInfo in the per-instance list from AttachmentsHelper.UserUploadedAttachments.
 * Later chunks find that entry by sanitized name and append to it, and the final chunk marks it
 * done and records its size. Each request ends with a JSON-RPC 2.0 style reply, which carries
 * error code 102 when the output file cannot be opened or written.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using EvbeDex.Web;
using RenbeRix.HelperClasses.Messages;

namespace RenbeRix.Common.Controls
{
	public partial class PluploadReceiver : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		private int _chunk;
		private int _chunks;
		private string _fileName;

		public string InstanceGuid
		{
			get
			{
				return Request["InstanceGuid"];
			}
		}

		public void WriteLog(string format, params object[] objs)
		{
			try
			{
				// Failures while logging are swallowed, so logging cannot fail an upload; an empty
				// format writes a blank line.
				string logfile = WebPath.PhysicalAppPath + @"App_Data\Logs\Log_Attachments.log";
				if (format.IsNullOrEmpty())
					File.AppendAllText(logfile, string.Format("\r\n"));
				else
					File.AppendAllText(logfile, string.Format("{0:d} {0:hh}:{0:mm}:{0:ss}.{0:ffff} - {1} - ", DateTime.Now, Global.CurrentUser.EmailAddress) + string.Format(format, objs) + "\r\n");
			}
			catch
			{ }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			string response = "";
			FileStream fs = null;
			AttachmentsHelper.AttachmentFileInfo file = null;

			try
			{
				string whyNot = "";
				if (Request["name"] != null)
				{
					// The name is split on colons, "null" parts are dropped and the last remaining
					// part wins; for example, "null:report.pdf" yields "report.pdf".
					foreach (string t in Request["name"].Split(':').Where(t => !(t.EqualsInvariant("null"))))
					{
						whyNot = t;
					}
				}

				_fileName = AttachmentsHelper.SanitizeFilename(whyNot ?? "");

				// Without a chunk parameter the request is one unchunked upload. The values are
				// parsed with int.Parse, so non-numeric values go to the catch block.
				if (Request["chunk"] == null)
				{
					_chunk = 0;
					_chunks = 0;
				}
				else
				{
					_chunk = int.Parse(Request["chunk"]);
					_chunks = int.Parse(Request["chunks"]);
				}

				Response.ExpiresAbsolute = new DateTime(1997, 07, 26, 5, 0, 0, DateTimeKind.Utc);

				// The first chunk registers a new temp file under the instance; later chunks find
				// the most recently registered unfinished upload with the same sanitized original
				// name.
				if (_chunk == 0)
				{
					file = new AttachmentsHelper.AttachmentFileInfo
					{
						ActualFileName = _fileName,
						Size = 0,
						TempFileName = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Temp", "att_" + Guid.NewGuid().ToString("n") + Path.GetExtension(_fileName))
					};
					AttachmentsHelper.UserUploadedAttachments(InstanceGuid).Add(file);
					fs = new FileStream(file.TempFileName, FileMode.CreateNew) {Position = 0};
				}
				else
				{
					file = AttachmentsHelper.UserUploadedAttachments(InstanceGuid).LastOrDefault(p => p.ActualFileName == _fileName && !p.IsDone);
					if (file == null)
						response = "{\"code\": 102, \"message\": \"Failed to open output stream.\"}";
					else
					{
						fs = new FileStream(file.TempFileName, FileMode.Open);
						fs.Seek(0, SeekOrigin.End);
					}
				}

				// Example: with chunks=3 the entry is marked done on chunk 2, while chunks of 0 or
				// 1 mean the upload finishes in this request.
				if (file != null) file.IsDone = _chunks <= 1 || _chunk == _chunks - 1;

				if (fs != null)
				{
					int totalBytes = 0;
					byte[] buffer = new byte[0x4000];
					// Multipart posts read the first posted file; otherwise the raw request body
					// is the chunk data.
					Stream fileInputStream = Request.Files.Count > 0 ? Request.Files[0].InputStream : Request.InputStream;

					for (int bytesRead; (bytesRead = fileInputStream.Read(buffer, 0, buffer.Length)) > 0; )
					{
						fs.Write(buffer, 0, bytesRead);
						totalBytes += bytesRead;
					}
					fs.Close();
				}

				if (file != null && file.IsDone)
				{
					FileInfo info = new FileInfo(file.TempFileName);
					file.Size = info.Length;
				}
			}
			catch (Exception)
			{
				// On failure the temp file is deleted and the entry removed, so a later chunk with
				// that name cannot find it and append to it.
				response = "{\"code\": 102, \"message\": \"Failed to open output stream.\"}";
				if(file != null && file.TempFileName.HasValue())
				{
					try
					{
						File.Delete(file.TempFileName);
					}
					catch { }
					AttachmentsHelper.UserUploadedAttachments(InstanceGuid).Remove(file);
				}
			}
			finally
			{
				if (fs != null)
					fs.Dispose();
			}

			if(response.HasValue())
			{
				Response.Write("{\"jsonrpc\" : \"2.0\", \"error\" : " + response + ", \"id\" : \"id\"}");
			}
			else
			{
				Response.Write("{\"jsonrpc\" : \"2.0\", \"result\" : null, \"id\" : \"id\"}");
			}
			Response.End();
		}
	}
}
