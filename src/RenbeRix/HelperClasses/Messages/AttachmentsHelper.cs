/*
 * Keeps a per-instance list of attachment records in the ASP.NET session and fills it from several
 * sources: the leaf parts of a draft, a contact card, a whole message fetched remotely, or the
 * parts of a message being viewed. Each record points at a temp file under the mail processing
 * path and carries a display name, a size, a content ID and a download link. Every helper reaches
 * the list through UserUploadedAttachments, so all calls with the same instance GUID share one
 * list. The two HTML helpers use that shared list to swap cid: references for download links and
 * back. DeleteSentAttachments removes the temp files of a list it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using ZallaLio;
using ZallaLio.Config.Messages;
using EvbeDex.Common.Text;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web.Security;
using RenbeRix.HelperClasses.Misc;
using SmartAssembly.Attributes;


namespace RenbeRix.HelperClasses.Messages
{
	public static class AttachmentsHelper
	{
		/// <summary>
		/// The placeholders are folder, uid, part id, file name, user and mapped flag;
		/// AddAttachment URL-encodes only the folder and the file name.
		/// </summary>
		private const string AttString = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={4}&mapped={5}";
		/// <summary>
		/// The prefix is joined with the instance GUID, so each compose or view instance gets its
		/// own list in session.
		/// </summary>
		private const string SessionKey = "3FC524BEFAF44e0297BA456EA79DAAD5";
		
#region Composing Attachments

		/// <summary>
		/// Marked Serializable so that session state providers which serialize their contents can
		/// store the list.
		/// </summary>
		[Serializable, DoNotObfuscateType]
		public class AttachmentFileInfo
		{
			public AttachmentFileInfo()
			{
				UniqueID = Guid.NewGuid().ToString("n");
				// Empty defaults let ReplaceCidWithLinks call Trim and HasValue on these values
				// without meeting null.
				ContentID = string.Empty;
				link = string.Empty;
			}

			public long   Size        { get; set; }
			public string TempFileName{ get; set; }
			public string ActualFileName { get; set; }
			public string ContentID     { get; set; }
            public string link          { get; set; }
			public string UniqueID      { get; private set; }
			public bool   IsDone        { get; set; }
		}

		
		public static List<AttachmentFileInfo> UserUploadedAttachments(string instanceGuid)
		{
            HttpContext context = HttpContext.Current;
			// The as cast yields null when the key is missing or holds another type; a new list is
			// then stored, and callers add to the returned reference rather than writing it back.
			var uploaded = context.Session[SessionKey + instanceGuid] as List<AttachmentFileInfo>;
			if(uploaded == null)
			{
				uploaded = new List<AttachmentFileInfo>();
				context.Session[SessionKey + instanceGuid] = uploaded;
			}
			return uploaded;
		}

		public static string SanitizeFilename(string str)
		{
			// Starting with a space means a leading dot is kept; only a dot that follows a kept
			// dot is dropped.
			char last = ' ';
			var sb = new System.Text.StringBuilder(str.Length);  
			// Trace of "a..b?.txt": the second dot is dropped, '?' is dropped as invalid, and the
			// result is "a.b.txt". Because last changes only for kept characters, "a.?.b" becomes
			// "a.b".
			foreach(char c in str)
			{
				if(!Path.GetInvalidFileNameChars().Contains(c) && // no illegal characters
					!(c == '.' && last == '.')) // no "doubledots"
				{
					last = c;
					sb.Append(c);
				}
			}
			return Path.GetFileName(sb.ToString()); // thwarts system files lacking "extension" e.g. "c:\.htaccess"
		}

		/// <summary>
		/// Walks the part tree recursively and handles only leaf parts. failureLoading is set to
		/// true on any failed leaf and never reset here, and attachmentCount both counts added
		/// files and numbers unnamed ones.
		/// </summary>
		public static void LoadAttachmentsInDraft(string instanceGuid, MessagePartData part, uint msgUid, string currentFolder, ref bool failureLoading, ref int attachmentCount)
		{
			if(part.MessageParts.Count > 0)
			{
				foreach(MessagePartData subPart in part.MessageParts)
					LoadAttachmentsInDraft(instanceGuid, subPart, msgUid, currentFolder, ref failureLoading, ref attachmentCount);
			}
			else
			{
				List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);

				// Leaves that are neither attachment nor inline, such as body text, are skipped
				// before anything is fetched.
				if(!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
				{
					return;
				}

				string attachmentName = CommonTextConverter.FindAndDecodeWords(part.fileName);
				// A blank name gets the current count before incrementing, so with attachmentCount
				// 0 the first unnamed part is formatted with 0.
				if(!attachmentName.HasValueTrimmed())
					attachmentName = string.Format(GlobalStrings.UnnamedAttachment, attachmentCount);

				//.eml extension as long as the attachment is an embedded message.
				if(part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822"))
					attachmentName += ".eml";

				// Path.GetFileName keeps only the last path segment of the decoded name.
				var attachInfo = new AttachmentFileInfo
				{
					ActualFileName = Path.GetFileName(attachmentName),
					TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp"),
					IsDone = true
				};

				try
				{
					byte[] req = RemoteWrapper.GetMessagePart(Global.CurrentUser, Global.CurrentUser.EmailAddress, currentFolder, msgUid, part.partID).GetBytes();
					FileStream fs = new FileStream(attachInfo.TempFileName, FileMode.Create);
					fs.Write(req, 0, req.Length);
					fs.Close();

					FileInfo fi = new FileInfo(attachInfo.TempFileName);
					attachInfo.Size = fi.Length;
					// Parts that download as zero bytes are neither added to the list nor counted.
					if(fi.Length > 0)
					{
						uploaded.Add(attachInfo);
						attachmentCount++;
					}
				}
				catch(Exception ex)
				{
					Utility.LogError(ex, "Failed Attachment");
					failureLoading = true;
					// On failure the partial temp file is removed, and any error from that delete
					// is swallowed.
					if(attachInfo.TempFileName.Length > 0)
					{
						try
						{
							File.Delete(attachInfo.TempFileName);
						}
						catch{}
					}
				}
			}
		}
		
		public static void AttachContact(string instanceGuid, ContactData card)
		{
			// Trace: a DisplayAs of "A/B: Team" becomes "A_B_ Team.vcf".
			char[] invalidFileChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
			string contactName = card.DisplayAs.Replace(invalidFileChars, '_');

			List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);
			AttachmentFileInfo attInfo = new AttachmentFileInfo
			{
				TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp"),
				ActualFileName = contactName + ".vcf",
				IsDone = true,
			};

			using(StreamWriter sw = new StreamWriter(attInfo.TempFileName, false))
			{
				string cardText = card.ToVCard().ToString();
				sw.Write(cardText);
				// Size is the character count of the vCard text, measured before the file is
				// flushed.
				attInfo.Size = cardText.Length;
				// The record is added only after Write returns, so a failed write leaves the list
				// unchanged.
				uploaded.Add(attInfo);
			}
		}

		public static void AttachOriginalMessage(string instanceGuid, string email, string folder, uint uid)
		{
			List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);
			AttachmentFileInfo attInfo = new AttachmentFileInfo
			{
				TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp"),
				ActualFileName = GlobalStrings.OriginalMessage + ".eml",
				IsDone = true,
			};

			using(StreamWriter sw = new StreamWriter(attInfo.TempFileName, false))
			{
				// The full raw message text is saved so it can be attached as an .eml file.
				string msgText = RemoteWrapper.GetFullMessageText(Global.CurrentUser, email, folder, uid);
				sw.Write(msgText);
				attInfo.Size = msgText.Length;
				uploaded.Add(attInfo);
			}
		}

        public static void AttachMessageWithSubjectAsFilename(string instanceGuid, string email, string folder, uint uid)
        {
            List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);
            AttachmentFileInfo attInfo = new AttachmentFileInfo
            {
                TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp"),
                IsDone = true,
            };

            // The message is fetched once for its subject, and its full text is fetched again
            // separately below.
            MessageData md = RemoteWrapper.GetMessage(Global.CurrentUser, email, folder, uid);

            attInfo.ActualFileName = md.subject + ".eml";
            
            using (StreamWriter sw = new StreamWriter(attInfo.TempFileName, false))
            {   
                string msgText = RemoteWrapper.GetFullMessageText(Global.CurrentUser, email, folder, uid);
                sw.Write(msgText);
                attInfo.Size = msgText.Length;
                uploaded.Add(attInfo);
            }
        }
		
		public static void ReplaceCidWithLinks(string instanceGuid, System.Text.StringBuilder sbHtml)
		{
			// replace cid links with real links
			List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);
			foreach(AttachmentFileInfo attInfo in uploaded)
			{
				// Angle brackets are stripped, so a ContentID of "<img1@x>" turns "cid:img1@x" in
				// the HTML into that record's link. Records lacking a link or a cid, as composed
				// ones do, are skipped.
				string cid = attInfo.ContentID.Trim(new char[]{'<','>'});
				if(attInfo.link.HasValue() && cid.HasValue())
				{
					sbHtml.Replace("cid:" + cid, attInfo.link);
				}
			}
		}

		public static void ReplaceLinkWithCids(string instanceGuid, System.Text.StringBuilder sbHtml)
		{
			// replace real links with cid links
			var replacements = new Dictionary<string,string>();
			List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);
			foreach(AttachmentFileInfo attInfo in uploaded)
			{
				// Keyed by link, so records sharing a link collapse to the last one's ContentID; a
				// null link becomes "" and is skipped below.
				replacements[attInfo.link ?? ""] = attInfo.ContentID ?? "";
			}

			foreach (var keyValuePair in replacements)
			{
				string attLink = keyValuePair.Key.Trim();
				string cid = keyValuePair.Value.Trim(new char[] { '<', '>' });
				if (attLink.HasValue() && cid.HasValue())
				{
					// The plain link is replaced first, then its &amp;-encoded form, so both
					// spellings in the body become the same cid reference.
					sbHtml.Replace(attLink, "cid:" + cid);
					// For some reason URLs in body are getting replaced with a pre-encoded URL (eg '&' became '&amp;')
					sbHtml.Replace(attLink.Replace("&", "&amp;"), "cid:" + cid);
				}
			}
		}
#endregion
#region Viewing Attachments		
		/// <summary>
		/// Loads the Files attached in the passed in Message.
		/// </summary>
		/// <param name="contentIdOnly">If true, only attachments containing content id's will be loaded</param>
		public static void LoadAttachments(string instanceGuid, MessageData msg, string passedFolder, bool contentIdOnly)
		{
			// The main part is tested first and numbered 1, then a multipart main part is walked
			// starting at depth 0.
			string folder = passedFolder;
			int attCount = 0;
			bool shouldLoadAttachment = false;

			if(contentIdOnly)
			{
				// With contentIdOnly, a part qualifies by having a content id. Otherwise it needs
				// an attachment disposition, so inline parts are not loaded in that mode.
				if(msg.mainPart.contentIdStripped.HasValue())
				{
					shouldLoadAttachment = true;
				}
			}
			else
			{
				if(msg.mainPart.disposition.StartsWithInvariant("attachment"))
				{
					shouldLoadAttachment = true;
				}
			}

			if(shouldLoadAttachment)
			{
				attCount++;
				AddAttachment(instanceGuid, msg.uid, folder, attCount, msg.mainPart);
			}

			if(msg.mainPart.type.EqualsInvariant("multipart"))

				LoadAttachments(instanceGuid, msg.mainPart, msg.uid, 0, passedFolder, contentIdOnly);
		}

		private static void LoadAttachments(string instanceGuid, MessagePartData messagePart, uint uid, int depth, string passedFolder, bool contentIdOnly)
		{
			// Calls run at depths 0 through 4, so parts nested below five multipart levels under
			// the main part are never visited.
			if(depth >= 5)
				return;

			string folder = passedFolder;
			// The counter restarts in each multipart level, so the numbering of unnamed
			// attachments begins at 1 again inside every nested container.
			int attCount = 0;
			bool shouldLoadAttachment = false;

			foreach(MessagePartData subPart in messagePart.MessageParts)
			{
				shouldLoadAttachment = false;
				if(contentIdOnly)
				{
					if(subPart.contentIdStripped.HasValue())
					{
						shouldLoadAttachment = true;
					}
				}
				else
				{
					if(subPart.disposition.StartsWithInvariant("attachment"))
					{
						shouldLoadAttachment = true;
					}
				}

				if(shouldLoadAttachment)
				{
					attCount++;
					AddAttachment(instanceGuid, uid, folder, attCount, subPart);
				}

				if(subPart.type.EqualsInvariant("multipart"))
					LoadAttachments(instanceGuid, subPart, uid, depth + 1, passedFolder, contentIdOnly);

			}
		}

		private static void AddAttachment(string instanceGuid, uint uid, string folder, int attCount, MessagePartData part)
		{
			List<AttachmentFileInfo> uploaded = UserUploadedAttachments(instanceGuid);

			// The part is read from the mailbox of the resource owner's user name joined with the
			// current user's domain, and this happens before any temp file is created.
			MessagePartData content = RemoteWrapper.GetMessagePart(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, folder, uid, part.partID);

            string filename = Encoder.DecodeHeaderString(part.fileName);
			if(filename.Trim().Length == 0)
				filename = string.Format(GlobalStrings.UnnamedAttachment, attCount);

			string contentId = Encoder.DecodeHeaderString(part.contentId);
			// Trace: folder "INBOX/Sub", uid 42, part "2" and file "a b.pdf" give
			// folder=INBOX%2fSub&uid=42&partid=2&filename=a+b.pdf. The user is inserted as is, and
			// the bool shows as True or False.
			string attachmentDownloadLink = string.Format(AttString, HttpUtility.UrlEncode(folder), uid, part.partID, HttpUtility.UrlEncode(filename), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource);

			AttachmentFileInfo attInfo = new AttachmentFileInfo
			{
				link = attachmentDownloadLink,
				TempFileName = Path.Combine(ZallaLioPaths.MailProcessingPath, Guid.NewGuid().ToString("D") + ".tmp"),
				ContentID = contentId,
				ActualFileName = filename,
				IsDone = true,
			};

			byte[] fileContents = content.GetBytes();

			FileStream fs = null;
			bool success = false;
			try
			{
				// FileShare.ReadWrite lets other handles open the temp file while it is being
				// written.
				fs = new FileStream(attInfo.TempFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				fs.Write(fileContents, 0, fileContents.Length);
				success = true;
			}
			finally
			{
				if(fs != null)
					fs.Close();

				if(success)
					// Done saving file
					attInfo.Size = fileContents.Length;
				else
				{
					// Something went wrong, lets try to clean up the partial file
					try
					{
						File.Delete(attInfo.TempFileName);
					}
					catch
					{
						// Ignore exceptions on clean up operations.  There is nothing client side
						// can do about it, but it will be tried again at app recycle.
					}
				}
			}

			// Reached only after a successful write, because an exception leaves the method once
			// finally has removed the partial file.
			uploaded.Add(attInfo);
		}
		
		/// <summary>
		/// Deletes only the temp files; the records stay in whatever list the caller holds,
		/// including the session list.
		/// </summary>
		public static void DeleteSentAttachments(List<AttachmentFileInfo> attList)
		{
			try
			{
				foreach(AttachmentFileInfo att in attList)
				{
					if(File.Exists(att.TempFileName))
						File.Delete(att.TempFileName);
				}
			}
			catch{} //don't really care
		}
#endregion
	}
}
