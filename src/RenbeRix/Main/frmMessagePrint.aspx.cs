/*
 * Renders one message for printing. Page_Load checks access to the requested folder and stops if
 * that check throws. Otherwise it builds the header, loads the body into the MessageContents
 * control and registers client script that lists the attachments. The message is fetched lazily
 * through the Message property and cached in _message, so every step works on the same object. The
 * message ID, folder and view type all come from the query string.
 */
using System;

using System.Collections.Generic;


using System.Web;
using System.Linq;
using System.Drawing.Imaging;

using System.Text;


using EvbeDex.Common.TNEF;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;
using EvbeDex.Web.ClientHelper;
using EvbeDex.Web.HttpHandlers;
using EvbeDex.MasterPages.V5;


using ZallaLio.Config;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;

using EvbeDex.Web.WebControls;
using EvbeDex.Web.WebControls.Configuration;
using EvbeDex.Web;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;

using RenbeRix.UserControls;
using ReadMessageHelper = RenbeRix.HelperClasses.Misc.ReadMessageHelper;
using EvbeDex.HyperControls;

namespace RenbeRix.Main
{
	public class frmMessagePrint : CustomPage
	{
		#region Private Fields

		// share variables
		private static ShareAccess SharingAccess;
		/// <summary>
		/// Set by VerifyAccess in GetShareInfo and passed on to header generation.
		/// </summary>
		private bool IsShared = false;
		
		private MessageData _message;

		#endregion //Private Fields

		protected EvbeDex.HyperControls.HyperTabStrip tabSection;
		protected EvbeDex.HyperControls.HyperTabItem tabMessage;
		protected RenbeRix.UserControls.MessageContents MessageContents;

		#region Control Rendering

		/// <summary>
		/// Registers the common CSS file used for printing.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			CommonCssHandler.RegisterCommonCssFile(Page, "Print/");
			base.OnPreRender(e);
		}

		#endregion

		#region Event Processing

		protected void Page_Load(object sender, EventArgs e)
		{
            InnerPreview masterPage = Master as InnerPreview;
            if (masterPage != null)
			    masterPage.NotAPreview = true;

			// If the access check throws, nothing else is rendered.
			if (!GetShareInfo())
				return;

            GenerateHeader();
			LoadMessage();
            Title = Message.subject.SanitizeForHtml();
            
            // When the owner's setting ShowLinksWhenPrinting is on, a startup script calls
            // SetRemoveLinks(false).
            if (RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, ResourceOwnerEmail).ShowLinksWhenPrinting)
                ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "RemoveLinks", "SetRemoveLinks(false);", true);
		}

		#endregion


		#region Rendering Functions

		public string AttachmentsStr
		{
			get { return GlobalStrings.Attachments; }
		}

		public bool IsDraft
		{
			get
			{
				return (Request["isdraft"] == "true");
			}
		}
		
		public bool IsSpoolMessage
		{
			get
			{
				return !String.IsNullOrEmpty(Request.QueryString["spoolmessage"]);
			}
		}
		
		public bool IsMessageArchiveMessage
		{
			get
			{
				return MessageArchiveSearchGuid.HasValue();
			}
		}
        
        public string MessageArchiveSearchGuid
        {
            get
            {
                // Returns an empty string when the parameter is absent, which makes
                // IsMessageArchiveMessage false.
                return Request.QueryString["MessageArchiveSearchGuid"] ?? "";
            }
        }
		
		#endregion

		#region Message Loading

		uint MessageID
		{
			// Falls back to uint.MaxValue when "messageid" is missing.
			get { return Request.QueryUInt("messageid", uint.MaxValue); }
		}
		
		string Folder
		{
			get { return Request.QueryString["folder"] ?? "Inbox"; }
		}

		string ViewType
		{
			get { return Request.QueryString["view"] ?? "html"; }
		}

		string ResourceOwnerEmail
		{
            // Combines the resource owner's username with the current user's domain.
            get { return WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain; }
		}
		
		string ResourceOwnerUsername
		{
            get { return WebHelper.Current.ResourceOwnerUsername; }
		}
		
		MessageData Message
		{
			get
			{
				try
				{
					// The first successful fetch is cached, and the folder name is URL-decoded
					// first. A failed fetch returns MessageData.Empty without caching it, so the
					// next access tries again.
					if (_message == null)
						_message = RemoteWrapper.GetMessage(Global.CurrentUser, ResourceOwnerEmail, HttpUtility.UrlDecode(Folder), MessageID, false);
						
					return _message;
				}
				catch
				{
					return MessageData.Empty;
				}
			}
		}

		private void GenerateHeader()
		{
			ReadMessageHelper.GenerateHeader(new ReadMessageHelper.GenerateHeaderParams(Page as CustomPage, Message, null, null, null, null, Folder, MessageID, ResourceOwnerUsername, IsShared, "0", false, true, false));
		}

		void LoadMessage()
		{			
			// The body and attachments load only when the header holds a Message-ID with a
			// bracketed value; otherwise MessageContents is left unset.
			if (GetHeaderID(Message.header).HasValue())
			{
				// Images are allowed only in the "html" view.
				if (ViewType == "html")
					MessageContents.AllowImages = true;
				
				MessageContents.Message = Message;
				MessageContents.IsUTF8 = Message.isUTF8;
				MessageContents.FolderName = Folder;
				MessageContents.MessageID = MessageID;
				MessageContents.ResourceOwnerUsername = ResourceOwnerUsername;
				MessageContents.MessageType = ViewType;
				MessageContents.LoadMessage();
				
				LoadAttachments(Message);
			}
		}
		
		void LoadAttachments(MessageData message)
		{
			int attachmentCount = 0;
			int size = 0;
			
			List<string> files = new List<string>();
			StringBuilder attachments = new StringBuilder();
			
			try
			{
				// Walks the MIME tree and fills the file list, count and size through the ref
				// parameters.
				CheckForAttachments(message.mainPart, message, "", ref files, ref attachmentCount, ref size);
			
				if (attachmentCount > 0)
				{
					attachments.Append("<ul id=\"attachments\">");
					for (int i = 0; i < files.Count; i++)
						attachments.AppendFormat("<li>{0}</li>", HttpUtility.HtmlEncode(CommonTextConverter.FindAndDecodeWords(files[i].Split(':')[0])));
					attachments.Append("</ul>");
				}
				
				// Registered even when the list is empty, in which case appendAttachments receives
				// an empty string. An exception anywhere in this block means no attachment script
				// is registered.
				ClientScriptProxy.Current.RegisterStartupScript(this, GetType(), "attachments", String.Format("$(function() {{ appendAttachments('{0}'); }});", attachments), true);
			}
			catch { }
		}

		void CheckForAttachments(MessagePartData part, MessageData msg, string currentFolder, ref List<string> files, ref int attachmentCount, ref int size)
		{
			// Parts with children are only recursed into, so only leaf parts are ever counted.
			if (part.MessageParts.Count > 0)
			{
				foreach (MessagePartData child in part.MessageParts)
					CheckForAttachments(child, msg, currentFolder, ref files, ref attachmentCount, ref size);
			}
			else
			{
				// A leaf counts only if its disposition starts with "attachment" or "inline".
				// Inline parts of type "text" are skipped, while other inline parts, such as
				// images, are kept.
				if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
					return;
				if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
					return;
					
				// A winmail.dat part is fetched from currentFolder and decoded as TNEF.
				// LoadAttachments passes an empty string for currentFolder. Each valid embedded
				// attachment adds to attachmentCount and size but adds no entry to files, so the
				// part is not listed itself.
				if (part.fileName.EqualsInvariant("winmail.dat"))
				{
					// decode as tnef to get real attachments
                    TnefFile tnef = TnefFile.ParseFromWinmailData(RemoteWrapper.GetMessagePart(Global.CurrentUser, Global.CurrentUser.EmailAddress, currentFolder, msg.uid, part.partID).GetBytes());
					
					foreach (TnefAttachment a in tnef.Attachments)
					{
						if (!a.IsValid)
							continue;
					
						// Integer division truncates each attachment's share separately before it
						// is added to the running size.
						size += a.Data.Length / 1401;
						attachmentCount++;
					}
					
					return;
				}
				
				// This is the record format that LoadAttachments splits on ':'.
				files.Add(String.Format("{0}:{1}:{2}", part.fileName, part.size / 1401, part.partID));
				size += part.size / 1401;
				attachmentCount++;
			}
		}

		private bool GetShareInfo()
		{
			try
			{
                // VerifyAccess fills IsShared and the static SharingAccess. Any exception it
                // raises becomes false.
                WebHelper.Current.VerifyAccess(SharingItem.Folder, Folder, out IsShared, out SharingAccess);

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Finds the first "Message-ID" in the header blob and returns the trimmed text between the
		/// first '&lt;' and the first '&gt;' after it. For "Message-ID: &lt;abc@host&gt;" this
		/// gives "abc@host". It returns null if the label or either bracket is absent, or if '&gt;'
		/// comes before '&lt;', because that Substring throws and is caught.
		/// </summary>
		public string GetHeaderID(string blob)
		{
			int idIndex = blob.IndexOfInvariant("Message-ID");

			if (idIndex == -1)
				return null;

			string substring = blob.Substring(idIndex);
			string id = null;

			try
			{
				if ((substring.IndexOf('<') != -1) && (substring.IndexOf('>') != -1))
				{
					int start = substring.IndexOf('<');
					int closing = substring.IndexOf('>');
					id = substring.Substring(start + 1, closing - (start + 1)).Trim();
				}
			}
			catch {; }

			return id;
		}

		#endregion
	}
}
