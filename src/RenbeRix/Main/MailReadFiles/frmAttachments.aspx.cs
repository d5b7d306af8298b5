/*
 * Writes each named attachment of the message kept in session under CurrentMessage to a per-user
 * folder on the server, then lists download links to the written files. Page_Load uses the folder
 * query value to fetch in full, through RemoteWrapper.GetMessagePart, every part whose fileName is
 * non-empty, and passes each one to MakeLink. MakeLink decodes base64 parts to bytes or writes
 * 7bit parts as text, renames the file through SafeFileName when its extension is in
 * serverExtensions, and returns an HTML anchor with the size. Any other encoding throws, which
 * ends the page request.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.Main.MailReadFiles
{
	public class frmAttachments : CustomPage
	{
		#region Controls
		protected System.Web.UI.WebControls.Label lblAttachments;
		#endregion

		#region "Event Handlers"
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{ 
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				Title = "Download Attachments";
				StringBuilder sb = new StringBuilder();
				MessageData message = GetMessage();
				string folder = Request.QueryString["folder"];
				
				foreach(MessagePartData mpd in message.mainPart.MessageParts)
				{
					// Parts without a file name are treated as body parts and get no link.
					if(mpd.fileName.Length > 0)
					{
						MessagePartData part = RemoteWrapper.GetMessagePart( Global.CurrentUser, Global.CurrentUser.EmailAddress, folder, message.uid, mpd.partID );
						sb.Append(MakeLink(part) + "<br>");
					}
				}
				
				lblAttachments.Text = sb.ToString();
			}
		}
		#endregion

		#region "Private Methods"
		private MessageData GetMessage()
		{
			return (MessageData)Session["CurrentMessage"];
		}

		/// <summary>
		/// Compared against the lowercased extension, so the match ignores case.
		/// </summary>
		private static readonly string[] serverExtensions = { ".aspx", ".asp", ".ashx", ".asmx", ".ascx", ".asax", ".axd", ".config", ".cs", ".vb", ".cshtml", ".vbhtml", ".svc", ".soap", ".rem", ".asa", ".cer", ".cdx", ".idc", ".shtm", ".shtml", ".stm", ".xamlx", ".master", ".php", ".pl", ".exe", ".dll", ".bat", ".cmd" };

		/// <summary>
		/// Gives a name that the web server will not run as a script or handler.
		/// </summary>
		private static string SafeFileName(string name)
		{
			// Trailing dots and spaces are trimmed only for the check: "notes.Config." yields
			// ".config", matches, and becomes "notes.Config..txt", while "a.pdf" is returned
			// unchanged.
			string ext = Path.GetExtension(name.TrimEnd('.', ' ')).ToLowerInvariant();
			if (Array.IndexOf(serverExtensions, ext) >= 0)
				name += ".txt";
			return name;
		}

		/// <summary>
		/// Creates an output file of the attachment and returns an html link to that file.
		/// </summary>
		private string MakeLink(MessagePartData part)
		{
			if (part.encoding.ToLower() == "base64")
			{
				// The domain is mapped to a folder name by doubling each existing "dot" and then
				// turning each period into "dot", so "a.b" becomes "adotb" and "dot.b" becomes
				// "dotdotdotb".
				string filePath = Utility.WebSiteConstants.MailProcessingPath + Global.CurrentUser.domain.Replace("dot", "dotdot").Replace(".", "dot") + @"\" + Global.CurrentUser.userName;
				string webPath = Utility.WebSiteConstants.MailProcessingWebPath + Global.CurrentUser.domain.Replace("dot", "dotdot").Replace(".", "dot") + @"/" + Global.CurrentUser.userName;
				// Keeps only the last path segment of the sender-supplied name, so directory parts
				// in it cannot change the target folder.
				string fileName = Path.GetFileName(part.fileName);
				
				//make sure directory exists
				//(if it does, no exception is thrown)
				Directory.CreateDirectory(filePath);

				// Point this to the local file
				fileName = SafeFileName(fileName);
				filePath += @"\" + fileName;
				byte[] binaryData;
				binaryData = Convert.FromBase64String(part.text.Trim());
				// FileMode.Create overwrites an earlier file with the same name in this user's
				// folder.
				FileStream file = new FileStream(filePath, FileMode.Create);
				file.Write(binaryData,0,(int)binaryData.Length);
				file.Close();
				// The name is URL-escaped for the href and then HTML-encoded, while the visible
				// text is only HTML-encoded; the size shown is the decoded byte count.
				return "<a href = \"" + webPath + "/" + Server.HtmlEncode(Uri.EscapeDataString(fileName)) + "\">" + Server.HtmlEncode(fileName) + "</a> (" + binaryData.Length.ToString()+" bytes)";
			}
			else if (part.encoding.ToLower() == "7bit")
			{
				string filePath = Utility.WebSiteConstants.MailProcessingPath + Global.CurrentUser.domain.Replace("dot", "dotdot").Replace(".", "dot") + @"\" + Global.CurrentUser.userName;
				string webPath = Utility.WebSiteConstants.MailProcessingWebPath + Global.CurrentUser.domain.Replace("dot", "dotdot").Replace(".", "dot") + @"/" + Global.CurrentUser.userName;
				string fileName = Path.GetFileName(part.fileName);
				
				//make sure directory exists
				//(if it does, no exception is thrown)
				Directory.CreateDirectory(filePath);

				// Point this to the local file
				fileName = SafeFileName(fileName);
				filePath += @"\" + fileName;
				// Passing false replaces any existing file rather than appending to it.
				StreamWriter sw = new StreamWriter(filePath, false);
				sw.Write(part.text);
				sw.Close();
				// For 7bit parts the reported size is the character count of the text, not the
				// number of bytes written to disk.
				return "<a href = \"" + webPath + "/" + Server.HtmlEncode(Uri.EscapeDataString(fileName)) + "\">" + Server.HtmlEncode(fileName) + "</a> (" + part.text.Length.ToString()+" bytes)";
			}
			else
			{
				throw new Exception("Unknown attachment encoding: " + part.encoding);
			}
		}
		#endregion
	}
}
