namespace RenbeRix.HelperClasses.Misc
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using System.Web;

	using ZallaLio.Config.Messages;

	using EvbeDex.ZallaLio.Mime;
	using EvbeDex.MasterPages.V5;
	using EvbeDex.Common.TNEF;
	using EvbeDex.Common.Text;
	using EvbeDex.Web.WebControls;

	using RenbeRix.HelperClasses.Contacts;
	using RenbeRix.HelperClasses.Users;
	using EvbeDex.Common.Utilities;
	using EvbeDex.Web;

	/// <summary>
	/// Class dealing with displaying messages and attachments
	/// </summary>
	public static class ReadMessageHelper
	{
		/// <summary>
		///  For attached messages
		/// </summary>
		private const string AttachedAttStringLink = "frmReadMail_Attachment.aspx?attached=true&partid={0}&filename={1}&attachfilename={2}";

		/// <summary>
		/// The ATT string link message archive
		/// </summary>
		private const string AttStringLinkMessageArchive = "frmReadMail_Attachment.aspx?searchGuid={0}&messageIndex={1}&partid={2}&filename={3}";

		/// <summary>
		///  For regular messages
		/// </summary>
		private const string AttStringLink = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={4}&mapped={5}";

		private const string WinMailAttStringLink = "frmReadMail_Attachment.aspx?folder={0}&uid={1}&partid={2}&filename={3}&user={4}&mapped={5}&winmaildat=true";

		/// <summary>
		/// The win mail att string link message archive
		/// </summary>
		private const string WinMailAttStringLinkMessageArchive = "frmReadMail_Attachment.aspx?searchGuid={0}&messageIndex={1}&partid={2}&filename={3}&winmaildat=true";

		/// <summary>
		/// The win mail att attached message link
		/// </summary>
		private const string WinMailAttachedMessageLink = "frmReadMail_Attachment.aspx?attached=true&partid={0}&filename={1}&attachfilename={2}&winmaildat=true";

		/// <summary>
		/// Gets the attachment list.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="msg">The MSG.</param>
		/// <param name="currentFolder">The current folder.</param>
		/// <param name="partsWithAtt">The parts with att.</param>
		/// <param name="attachments">The attachments.</param>
		public static void GetAttachmentList(MessagePartData part, MessageData msg, string currentFolder, ref List<int> partsWithAtt, ref List<AttachmentInformation> attachments)
		{
			// Only leaf parts become attachments, and container parts are walked recursively in
			// their stored order.
			if (part.MessageParts.Count > 0)
			{
				// Multi-part message
				foreach (MessagePartData mpd in part.MessageParts)
					GetAttachmentList(mpd, msg, currentFolder, ref partsWithAtt, ref attachments);
			}
			else
			{
				// Non-multipart
				if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
					return;

				// Inline text parts are treated as message body and are never listed.
				if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
					return;

				// The file-name match decides TNEF handling, so a winmail.dat is expanded into its
				// inner attachments rather than listed itself.
				if (part.fileName.EqualsInvariant("winmail.dat"))
				{
					// Unlike CheckForAtts, this fetch and parse has no try block, so a fetch or
					// parse failure propagates to the caller.
					TnefFile atts = TnefFile.ParseFromWinmailData(RemoteWrapper.GetMessagePart(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, currentFolder, msg.uid, part.partID).GetBytes());

					foreach (TnefAttachment att in atts.Attachments)
					{
						if (att.IsValid)
						{
							AttachmentInformation attInfo = new AttachmentInformation
							{
								Link = string.Format(WinMailAttStringLink, HttpUtility.UrlEncode(currentFolder), msg.uid, part.partID, HttpUtility.UrlEncode(att.FileName), WebHelper.Current.ResourceOwnerUsername, WebHelper.Current.IsSharedResource),
								Filename = att.FileName,
								Size = att.Data.Length / 1401
							};
							// Integer division truncates, so any non-empty attachment under 1401
							// bytes is raised to 1 instead of showing 0. For example, 700 bytes
							// gives 0, which becomes 1, and 2802 bytes gives 2.
							if (attInfo.Size == 0 && att.Data.Length != 0)
								attInfo.Size = 1;

							attachments.Add(attInfo);
							// The containing part ID is added once per valid TNEF attachment, so
							// partsWithAtt can hold the same ID several times.
							partsWithAtt.Add(part.partID);
						}
					}
				}
				else
				{
					string attname = part.fileName.FindAndDecodeWords();
					if (attname.Trim().Length == 0)
					{
						// If the name is a delivery-status, say so
						if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("delivery-status"))
							attname = string.Format(GlobalStrings.UnnamedDeliveryStatusMessagePart);
						else
							attname = string.Format(GlobalStrings.UnnamedAttachment, part.partID);
					}

					// Forwarded messages are given an .eml name unless the name already ends with
					// it.
					if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822"))
					{
						if (!attname.EndsWithInvariant(".eml"))
							attname = attname + ".eml";
					}

					AttachmentInformation attInfo = new AttachmentInformation();
					// When the request is for a spool message, no download link is built and Link
					// stays unset, while the name and size are still filled in.
					if (HttpContext.Current.Request.QueryString["spoolmessage"].IsNullOrEmpty())
					{
						attInfo.Link = string.Format(
						AttStringLink,
						HttpUtility.UrlEncode(currentFolder),
						msg.uid,
						part.partID,
						HttpUtility.UrlEncode(attname),
						WebHelper.Current.ResourceOwnerUsername,
						WebHelper.Current.IsSharedResource);
					}
					attInfo.Filename = attname;
					attInfo.Size = part.size / 1401;
					// Same floor as for TNEF attachments: a non-empty part never shows a size of
					// 0, and an empty part stays 0.
					if (attInfo.Size == 0 && part.size > 0)
						attInfo.Size = 1;

					// Get current message info
					if (HttpContext.Current != null)
					{
						// These values come from the current request. Convert returns false or 0
						// for a missing value, but a present value that does not parse throws
						// FormatException.
						attInfo.IsAttachedMessage = Convert.ToBoolean(HttpContext.Current.Request["attached"]);
						attInfo.ContainingMessageFolder = currentFolder;
						attInfo.ContainingUser = HttpContext.Current.Request["user"];
						attInfo.ContainingMessageID = Convert.ToUInt32(HttpContext.Current.Request["messageid"]);
						attInfo.ContainingFolderMapped = Convert.ToBoolean(HttpContext.Current.Request["mapped"]);
						// PartID is only set on this path, inside the HttpContext check.
						attInfo.PartID = part.partID;
					}

					attachments.Add(attInfo);
					partsWithAtt.Add(part.partID);
				}
			}
		}

		/// <summary>
		/// Used to get an attached message's part data
		/// </summary>
		/// <param name="partId">The part ID</param>
		/// <param name="attachedMessageFilename">The attached message filename</param>
		/// <returns>The MessagePartData</returns>
		public static MessagePartData GetAttachedMessagePart(int partId, string attachedMessageFilename)
		{
			// GetMailProcessingFilePath throws ArgumentException for a name outside the processing
			// folder, so the reader is only built on paths inside it.
			MimeReader reader = new MimeReader(GetMailProcessingFilePath(attachedMessageFilename));
			MimePart part = reader.GetPart(partId);
			MimeHeaderField contentType = part.Header["content-type"];
			MimeHeaderField contentTransferEncoding = part.Header["content-transfer-encoding"];
			MimeHeaderField contentDistribution = part.Header["content-disposition"];
			MimeHeaderField contentId = part.Header["content-id"];
			MessagePartData newPart = new MessagePartData
			{
				type = part.Header.ContentType,
				subType = part.Header.ContentSubtype
			};

			if (contentType != null)
			{
				newPart.boundary = contentType["boundary"];
				newPart.charSet = contentType["charset"];
				newPart.name = contentType["name"];
			}

			if (contentTransferEncoding != null)
				newPart.encoding = contentTransferEncoding.PrimaryValue;

			if (contentDistribution != null)
			{
				newPart.disposition = contentDistribution.PrimaryValue;
				newPart.fileName = contentDistribution["filename"];
			}

			if (contentId != null)
				newPart.contentId = ((RFC2822HeaderField)contentId).Value;

			// The text holds the part content as the reader extracts it, and
			// GetAttachedMessagePart's callers take their bytes from it.
			newPart.text = reader.ExtractPart(part);

			return newPart;
		}

		/// <summary>
		/// Resolves a file name to a full path within the mail processing folder.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <returns>The full path of the file</returns>
		private static string GetMailProcessingFilePath(string fileName)
		{
			string basePath = ZallaLioPaths.MailProcessingPath;
			// An empty or null processing path falls back to the current working directory rather
			// than failing.
			string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
			// The name is combined with the mail processing folder and then normalised, so a name
			// containing ".." segments or an absolute path resolves to its real location before
			// the prefix test below runs.
			string fullPath = Path.GetFullPath(Path.Combine(baseFull, fileName));
			// The prefix always ends in a separator, so a sibling folder that only shares the
			// leading text is refused. For example, with a base of C:\Proc, the path
			// C:\Proc2\x.eml does not start with C:\Proc\.
			string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) ? baseFull : baseFull + Path.DirectorySeparatorChar;

			// The test ignores case, and any resolved path outside the folder throws before a file
			// is opened.
			if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
				throw new ArgumentException("The file is not located in the mail processing folder.", "fileName");

			return fullPath;
		}

		/// <summary>
		/// Gets the attachment list.
		/// </summary>
		/// <param name="attachedMessageFilename">The attached message filename.</param>
		/// <param name="part">The part.</param>
		/// <param name="partsWithAtt">The parts with att.</param>
		/// <param name="attachments">The attachments.</param>
		public static void GetAttachmentList(string attachedMessageFilename, MessagePartData part, ref List<int> partsWithAtt, ref List<AttachmentInformation> attachments)
		{
			if (part.MessageParts.Count > 0)
			{
				// Multi-part message
				foreach (MessagePartData mpd in part.MessageParts)
					GetAttachmentList(attachedMessageFilename, mpd, ref partsWithAtt, ref attachments);
			}
			else
			{
				if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
					return;

				if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
					return;

				if (part.fileName.EqualsInvariant("winmail.dat"))
				{
					// For an attached message, the winmail.dat bytes come from the file in the
					// processing folder, not from the mail store.
					TnefFile atts = TnefFile.ParseFromWinmailData(GetAttachedMessagePart(part.partID, attachedMessageFilename).GetBytes());
					foreach (TnefAttachment att in atts.Attachments)
					{
						if (att.IsValid)
						{
							AttachmentInformation attInfo = new AttachmentInformation
							{
								Link = string.Format(WinMailAttachedMessageLink, part.partID, HttpUtility.UrlEncode(att.FileName), attachedMessageFilename),
								Filename = att.FileName,
								Size = att.Data.Length / 1401
							};
							if (attInfo.Size == 0 && att.Data.Length != 0)
								attInfo.Size = 1;

							// In this overload and the archive overload, TNEF attachments are not
							// added to partsWithAtt; only the list of attachments grows.
							attachments.Add(attInfo);
						}
					}
				}
				else
				{
					string attname = part.fileName.FindAndDecodeWords();
					if (attname.Trim().Length == 0)
						attname = string.Format(GlobalStrings.UnnamedAttachment, part.partID);

					if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822"))
					{
						if (!attname.EndsWithInvariant(".eml"))
							attname = attname + ".eml";
					}

					AttachmentInformation attInfo = new AttachmentInformation();
					if (HttpContext.Current.Request.QueryString["spoolmessage"].IsNullOrEmpty())
						attInfo.Link = string.Format(
							AttachedAttStringLink,
							part.partID,
							attname,
							attachedMessageFilename);

					attInfo.Filename = attname;
					// Everything listed from this overload is marked as coming from an attached
					// message, whatever the request says.
					attInfo.IsAttachedMessage = true;
					attInfo.Size = part.size / 1401;
					if (attInfo.Size == 0 && part.size > 0)
						attInfo.Size = 1;

					attachments.Add(attInfo);
					partsWithAtt.Add(part.partID);
				}
			}
		}

		/// <summary>
		/// Gets the attachment list.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="searchGuid">The search GUID.</param>
		/// <param name="messageIndex">Index of the message.</param>
		/// <param name="partsWithAtt">The parts with att.</param>
		/// <param name="attachments">The attachments.</param>
		public static void GetAttachmentList(MessagePartData part, string searchGuid, int messageIndex, ref List<int> partsWithAtt, ref List<AttachmentInformation> attachments)
		{
			if (part.MessageParts.Count > 0)
			{
				// Multi-part message
				foreach (MessagePartData mpd in part.MessageParts)
					GetAttachmentList(mpd, searchGuid, messageIndex, ref partsWithAtt, ref attachments);
			}
			else
			{
				// Non-multipart
				if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
					return;

				if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
					return;

				if (part.fileName.EqualsInvariant("winmail.dat"))
				{
					TnefFile atts = TnefFile.ParseFromWinmailData(RemoteWrapper.GetMessageArchiveMessagePart(Global.CurrentUser, searchGuid, messageIndex, part.partID).GetBytes());

					foreach (TnefAttachment att in atts.Attachments)
					{
						if (att.IsValid)
						{
							AttachmentInformation attInfo = new AttachmentInformation
							{
								Link = string.Format(WinMailAttStringLinkMessageArchive, searchGuid, messageIndex, part.partID, HttpUtility.UrlEncode(att.FileName)),
								Filename = att.FileName,
								Size = att.Data.Length / 1401
							};
							if (attInfo.Size == 0 && att.Data.Length != 0)
								attInfo.Size = 1;

							attachments.Add(attInfo);
						}
					}
				}
				else
				{
					string attname = part.fileName.FindAndDecodeWords();
					if (attname.Trim().Length == 0)
						attname = string.Format(GlobalStrings.UnnamedAttachment, part.partID);

					if (part.type.EqualsInvariant("message") && part.subType.EqualsInvariant("rfc822"))
					{
						if (!attname.EndsWithInvariant(".eml"))
							attname = attname + ".eml";
					}

					AttachmentInformation attInfo = new AttachmentInformation();
					if (HttpContext.Current.Request.QueryString["spoolmessage"].IsNullOrEmpty())
					{
						attInfo.Link = string.Format(
						AttStringLinkMessageArchive,
						searchGuid,
						messageIndex,
						part.partID,
						HttpUtility.UrlEncode(attname));
					}
					attInfo.Filename = attname;
					attInfo.Size = part.size / 1401;
					if (attInfo.Size == 0 && part.size > 0)
						attInfo.Size = 1;

					attachments.Add(attInfo);
					partsWithAtt.Add(part.partID);
				}
			}
		}

		/// <summary>
		/// Checks for atts.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <param name="msg">The MSG.</param>
		/// <param name="currentFolder">The current folder.</param>
		/// <param name="attachmentCount">The attachment count.</param>
		/// <param name="size">The size.</param>
		private static void CheckForAtts(MessagePartData part, MessageData msg, string currentFolder, ref int attachmentCount, ref int size)
		{
			if (part.MessageParts.Count > 0)
			{
				// Multi-part message
				foreach (MessagePartData mpd in part.MessageParts)
				{
					CheckForAtts(mpd, msg, currentFolder, ref attachmentCount, ref size);
				}
			}
			else
			{
				// Non-multipart
				if (!part.disposition.StartsWithInvariant("attachment") && !part.disposition.StartsWithInvariant("inline"))
					return;

				if (part.type.EqualsInvariant("text") && part.disposition.StartsWithInvariant("inline"))
					return;

				if (part.fileName.EqualsInvariant("winmail.dat"))
				{
					// This is a TNEF message. Check for instances of attachment.
					try
					{
						// A failed fetch or parse is swallowed. Attachments counted before the
						// failure stay in the totals, and the winmail.dat part itself is not
						// counted.
						TnefFile atts = TnefFile.ParseFromWinmailData(RemoteWrapper.GetMessagePart(Global.CurrentUser, WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, currentFolder, msg.uid, part.partID).GetBytes());
						foreach (TnefAttachment att in atts.Attachments)
						{
							if (att.IsValid)
							{
								// Each attachment is truncated before it is added and there is no
								// floor of 1 here, so several small attachments can sum to a size
								// of 0 while attachmentCount still rises.
								size += att.Data.Length / 1401;
								attachmentCount++;
							}
						}
					}
					catch { }
				}
				else
				{
					// Not a TNEF message, move on.
					size += part.size / 1401;
					attachmentCount++;
				}
			}
		}

		/// <summary>
		/// Generates the address tooltip.
		/// </summary>
		/// <param name="addressList">The address list.</param>
		/// <param name="type">The type.</param>
		/// <returns>The address tooltip</returns>
		private static string GenerateAddressTooltip(string addressList, string type)
		{
			EmailAddress[] addresses = EmailParser.GetEmailAddressesFromString(addressList);
			StringBuilder list = new StringBuilder();
			bool first = true;
			int count = 0;
			bool showMore = false;

			foreach (EmailAddress addr in addresses)
			{
				// The tooltip HTML, including the contact button, is built before the limit check,
				// so one extra address book lookup runs for the address that ends the loop.
				string clickTip = "<div class='ClickableItemHeader'>" + HttpUtility.HtmlEncode(addr.Format) + "</div>" + GenerateAddContactButton(addr);
				// The count is tested before it is incremented, so exactly ten addresses are
				// rendered. The eleventh stops the loop and adds a "view all" link that shows the
				// full total from addresses.Length.
				if (count++ > 9)
				{
					showMore = true;
					break;
				}

				if (!first) list.Append(", ");

				list.AppendFormat("<span class=\"PreviewPopup\" popupText=\"{1}\">{0}</span>", addr.FriendlyIfPossible.SanitizeForHtml(), clickTip.SanitizeForAttribute());

				first = false;
			}

			if (showMore)
				list.AppendFormat(", <span class='PreviewMoreEmails'><a href=\"#\" onclick='ShowMoreAddresses(\"{1}\");'>{0}</a></span>", string.Format(GlobalStrings.ViewAll, addresses.Length), type);

			// An empty result falls back to the "no from address" text, even when the list was To,
			// Cc or Bcc.
			if (list.Length > 0) return list.ToString();

			return GlobalStrings.NoFromAddressBracket;
		}

		/// <summary>
		/// Generates the add contact button.
		/// </summary>
		/// <param name="address">The address.</param>
		/// <returns>The HTML for the add contact button</returns>
		private static string GenerateAddContactButton(EmailAddress address)
		{
			// Spool and archive messages get no add or edit contact button, because an empty
			// string is returned.
			bool spoolMessage = (HttpContext.Current.Request.QueryString["spoolmessage"] ?? "").HasValue();
			bool isMessageArchiveMessage = (HttpContext.Current.Request.QueryString["MessageArchiveSearchGuid"] ?? "").HasValue();

			if (isMessageArchiveMessage || spoolMessage)
				return "";

			string emailAddress = address.Address;
			string displayName = address.FriendlyIfPossible;

			if (string.IsNullOrEmpty(emailAddress))
				return "";

			AddressBook book = AddressBook.LoadUserAddressBook(Global.CurrentUser.EmailAddress);
			var uid = book.GetUIDFromEmail(emailAddress);

			// Editing a contact
			if (!string.IsNullOrEmpty(uid))
			{
				string url = string.Format("{1}Main/frmContact.aspx?guid={0}&inpopup=true", uid, WebPath.VirtualAppPath);
				string editContact = GlobalStrings.EditContact;

				return string.Format("<a class=\"AddContact\" href=\"#\" onclick=\"SpawnHyperWindow('{0}', 500, 300);\">{1}</a>", url, editContact);
			}
			else // Add a contact
			{
				string url = string.Format("{2}Main/frmContact.aspx?email={0}&displ={1}&nc=true&inpopup=true", emailAddress.SanitizeForScript(), displayName.SanitizeForScript(), WebPath.VirtualAppPath);
				string addContact = GlobalStrings.AddContact;

				return string.Format("<a class=\"AddContact\" href=\"#\" onclick=\"SpawnHyperWindow('{0}', 500, 300);\">{1}</a>", url, addContact);
			}
		}


		/// <summary>
		/// Parses the attachments.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="folderName">Name of the folder.</param>
		/// <param name="attCount">The att count.</param>
		public static void ParseAttachments(MessageData message, string folderName, out int attCount)
		{
			bool spoolMessage = (HttpContext.Current.Request.QueryString["spoolmessage"] ?? "").HasValue();
			bool isMessageArchiveMessage = (HttpContext.Current.Request.QueryString["MessageArchiveSearchGuid"] ?? "").HasValue();

			attCount = 0;
			int size = 0;

			// Spool messages are never scanned, so attCount stays 0 and the header shows no
			// attachment icon for them.
			if (!spoolMessage)
				CheckForAtts(message.mainPart, message, folderName, ref attCount, ref size);
		}

		/// <summary>
		/// Generates the header.
		/// </summary>
		/// <param name="generateHeaderParams">The generate header params.</param>
		public static void GenerateHeader(GenerateHeaderParams generateHeaderParams)
		{
			#region Load Message Header

			InnerPreview ipMaster = generateHeaderParams.Page.Master as InnerPreview;
			if (ipMaster != null)
			{
				DateTime msgDate = generateHeaderParams.Message.internalDate;

				ipMaster.PrimaryText = (generateHeaderParams.Message.subject.HasValue() ? generateHeaderParams.Message.subject : GlobalStrings.NoSubject).SanitizeForHtml();

				// The contact photo is only requested for non-admin users whose address does not
				// end in "@", and never for archive or spool messages.
				if (Global.CurrentUser.SecurityFlags.IsSystemAdmin == false && !Global.CurrentUser.EmailAddress.EndsWith("@")
					&& !generateHeaderParams.IsMessageArchiveMessage && generateHeaderParams.SpoolMessage == false)
					ipMaster.contactImgUrl = string.Format("{0}EvbeDex-Contact-Photo?user={1}&sender={2}", WebPath.HttpAbsoluteRootPathFromHeader, Global.CurrentUser.EmailAddress, EmailParser.GetEmailAddressNoEx(generateHeaderParams.Message.from));

				// ***** MESSAGE DATE ********************************
				if (msgDate != DateTime.MinValue)
				{
					// Any failure while building the date column, including the attachment scan,
					// is swallowed, and the date line is then left out entirely.
					try
					{
						StringBuilder msgDateColumn = new StringBuilder();
						// The stored date is converted to UTC first and then into the user's local
						// time before it is formatted.
						msgDateColumn.Append(HttpUtility.HtmlEncode(string.Format("{0:ddd} {0:d}   {0:t}", UserInformation.ConvertUtcToLocal(msgDate.ToUniversalTime()))));

						int attCount;
						ParseAttachments(generateHeaderParams.Message, generateHeaderParams.FolderName, out attCount);
						if (attCount > 0)
						{
							// add attachment icon to div
							msgDateColumn.AppendFormat("<span class='icon attachment' title=\"{0}\"></span>", GlobalStrings.Attachments);
						}

						// add email importance (high only) icon to div
						if (!string.IsNullOrEmpty(generateHeaderParams.Message.importance) && generateHeaderParams.Message.importance.EqualsInvariant("High"))
						{
							msgDateColumn.AppendFormat("<span class=\"icon important\" title=\"{0}\"></span>", GlobalStrings.ImportantNoExclamation);
						}

						string tmpl = "<span class=\"icon {0}\" title=\"{1}\"></span>";
						// Replied takes precedence, so a message that is both replied and
						// forwarded shows only the replied icon.
						if (generateHeaderParams.Message.isReplied == true)
						{
							// add the replied icon
							msgDateColumn.AppendFormat(tmpl, "replied", GlobalStrings.Replied);
						}
						else if (generateHeaderParams.Message.isForwarded == true)
						{
							// add the forwarded icon
							msgDateColumn.AppendFormat(tmpl, "forward", GlobalStrings.Forwarded);
						}

						ipMaster.SecondaryText.Add(msgDateColumn.ToString());
					}
					catch { }
				}

				if (generateHeaderParams.Message.from.Length > 0)
				{
					// Spool and archive senders are shown as encoded plain text, without tooltips
					// or contact buttons.
					ipMaster.LabeledText[GlobalStrings.From] = generateHeaderParams.SpoolMessage || generateHeaderParams.IsMessageArchiveMessage ? HttpUtility.HtmlEncode(generateHeaderParams.Message.from) : GenerateAddressTooltip(generateHeaderParams.Message.from, "from");
				}

				if (generateHeaderParams.Message.to.Length > 0)
				{
					ipMaster.LabeledText[GlobalStrings.To] = generateHeaderParams.SpoolMessage || generateHeaderParams.IsMessageArchiveMessage ? HttpUtility.HtmlEncode(generateHeaderParams.Message.to) : GenerateAddressTooltip(generateHeaderParams.Message.to, "to");
				}

				if (generateHeaderParams.Message.cc.Length > 0)
				{
					ipMaster.LabeledText[GlobalStrings.CC] = generateHeaderParams.SpoolMessage || generateHeaderParams.IsMessageArchiveMessage ? HttpUtility.HtmlEncode(generateHeaderParams.Message.cc) : GenerateAddressTooltip(generateHeaderParams.Message.cc, "cc");
				}

				if (generateHeaderParams.Message.bcc.Length > 0)
				{
					ipMaster.LabeledText[GlobalStrings.BCC] = generateHeaderParams.SpoolMessage || generateHeaderParams.IsMessageArchiveMessage ? HttpUtility.HtmlEncode(generateHeaderParams.Message.bcc) : GenerateAddressTooltip(generateHeaderParams.Message.bcc, "bcc");
				}
			}

			UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

			// The type ends up in the compose URL as "fromPreview=true" or "fromReadMessage=true".
			string type = "fromReadMessage";
			if (generateHeaderParams.Preview) type = "fromPreview";

			// Only BtnReply is checked. BtnReplyAll and BtnForward must be non-null whenever it
			// is, while BtnEdit may be null.
			if (generateHeaderParams.BtnReply != null)
			{
				generateHeaderParams.BtnReply.NavigateUrl = string.Format("{0}Main/frmCompose.aspx?action=reply&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}",
					WebPath.VirtualAppPath,
					HttpUtility.UrlEncode(generateHeaderParams.FolderName),
					generateHeaderParams.MessageID,
					HttpUtility.UrlEncode(generateHeaderParams.ResourceOwnerUsername),
					generateHeaderParams.IsShared,
					generateHeaderParams.RowNumber,
					type);

				generateHeaderParams.BtnReplyAll.NavigateUrl = string.Format("{0}Main/frmCompose.aspx?action=replytoall&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}",
					WebPath.VirtualAppPath,
					HttpUtility.UrlEncode(generateHeaderParams.FolderName),
					generateHeaderParams.MessageID,
					HttpUtility.UrlEncode(generateHeaderParams.ResourceOwnerUsername),
					generateHeaderParams.IsShared,
					generateHeaderParams.RowNumber,
					type);

				generateHeaderParams.BtnForward.NavigateUrl = string.Format("{0}Main/frmCompose.aspx?action=forward&folder={1}&uid={2}&user={3}&mapped={4}&{6}=true&rowNumber={5}",
					WebPath.VirtualAppPath,
					HttpUtility.UrlEncode(generateHeaderParams.FolderName),
					generateHeaderParams.MessageID,
					HttpUtility.UrlEncode(generateHeaderParams.ResourceOwnerUsername),
					generateHeaderParams.IsShared,
					generateHeaderParams.RowNumber,
					type);

				if (generateHeaderParams.BtnEdit != null)
				{
					generateHeaderParams.BtnEdit.NavigateUrl = string.Format("{0}Main/frmCompose.aspx?folder={1}&messageid={2}&isdraft=true&user={3}&mapped={4}&{6}=true&rowNumber={5}",
						WebPath.VirtualAppPath,
						HttpUtility.UrlEncode(generateHeaderParams.FolderName),
						generateHeaderParams.MessageID,
						HttpUtility.UrlEncode(generateHeaderParams.ResourceOwnerUsername),
						generateHeaderParams.IsShared,
						generateHeaderParams.RowNumber,
						type);
				}

				// this stuff is only necessary if reading from Read Message (i.e. NOT from preview)
				if (type == "fromReadMessage" &&
					HttpContext.Current.Request.QueryString["popup"] != null &&
					HttpContext.Current.Request.QueryString["popup"].EqualsInvariant("true"))
				{
					generateHeaderParams.BtnReply.NavigateUrl += "&popup=true";
					generateHeaderParams.BtnReplyAll.NavigateUrl += "&popup=true";
					generateHeaderParams.BtnForward.NavigateUrl += "&popup=true";
					if (generateHeaderParams.BtnEdit != null) generateHeaderParams.BtnEdit.NavigateUrl += "&popup=true";
				}
				else
				{
					// Outside a popup, each URL is moved into a client-side command that opens a
					// new compose window. These commands must be built before the NavigateUrl
					// values are cleared below.
					generateHeaderParams.BtnReply.ClientSideCommand = string.Format("OpenNewMessage('{0}', 800, 600)", generateHeaderParams.BtnReply.NavigateUrl.SanitizeForScript());
					generateHeaderParams.BtnReplyAll.ClientSideCommand = string.Format("OpenNewMessage('{0}', 800, 600)", generateHeaderParams.BtnReplyAll.NavigateUrl.SanitizeForScript());
					generateHeaderParams.BtnForward.ClientSideCommand = string.Format("OpenNewMessage('{0}', 800, 600)", generateHeaderParams.BtnForward.NavigateUrl.SanitizeForScript());
					if (generateHeaderParams.BtnEdit != null) generateHeaderParams.BtnEdit.ClientSideCommand = string.Format("OpenNewMessage('{0}', 800, 600)", generateHeaderParams.BtnEdit.NavigateUrl.SanitizeForScript());

					// The NavigateUrl is cleared so the menu items use only the client-side
					// command.
					generateHeaderParams.BtnReply.NavigateUrl = "";
					generateHeaderParams.BtnReplyAll.NavigateUrl = "";
					generateHeaderParams.BtnForward.NavigateUrl = "";
					if (generateHeaderParams.BtnEdit != null) generateHeaderParams.BtnEdit.NavigateUrl = "";
				}
			}
			#endregion
		}

		/// <summary>
		/// Wraps the parameters for the GenerateHeader method
		/// </summary>
		public class GenerateHeaderParams
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="GenerateHeaderParams"/> class.
			/// </summary>
			/// <param name="page">The page.</param>
			/// <param name="message">The message.</param>
			/// <param name="btnReply">The BTN reply.</param>
			/// <param name="btnReplyAll">The BTN reply all.</param>
			/// <param name="btnForward">The BTN forward.</param>
			/// <param name="btnEdit">The BTN edit.</param>
			/// <param name="folderName">Name of the folder.</param>
			/// <param name="messageId">The message id.</param>
			/// <param name="resourceOwnerUsername">The resource owner username.</param>
			/// <param name="isShared">if set to <c>true</c> [is shared].</param>
			/// <param name="rowNumber">The row number.</param>
			/// <param name="spoolMessage">if set to <c>true</c> [spool message].</param>
			/// <param name="preview">if set to <c>true</c> [preview].</param>
			/// <param name="isMessageArchiveMessage">if set to <c>true</c> [is message archive message].</param>
			public GenerateHeaderParams(CustomPage page, MessageData message, MenuItem btnReply, MenuItem btnReplyAll, MenuItem btnForward, MenuItem btnEdit, string folderName, uint messageId, string resourceOwnerUsername, bool isShared, string rowNumber, bool spoolMessage, bool preview, bool isMessageArchiveMessage)
			{
				Page = page;
				Message = message;
				BtnReply = btnReply;
				BtnReplyAll = btnReplyAll;
				BtnForward = btnForward;
				BtnEdit = btnEdit;
				FolderName = folderName;
				MessageID = messageId;
				ResourceOwnerUsername = resourceOwnerUsername;
				IsShared = isShared;
				RowNumber = rowNumber;
				SpoolMessage = spoolMessage;
				Preview = preview;
				IsMessageArchiveMessage = isMessageArchiveMessage;
			}

			/// <summary>
			/// Gets the page.
			/// </summary>
			/// <value>The page.</value>
			public CustomPage Page { get; private set; }
			/// <summary>
			/// Gets the message.
			/// </summary>
			/// <value>The message.</value>
			public MessageData Message { get; private set; }
			/// <summary>
			/// Gets the BTN reply.
			/// </summary>
			/// <value>The BTN reply.</value>
			public MenuItem BtnReply { get; private set; }
			/// <summary>
			/// Gets the BTN reply all.
			/// </summary>
			/// <value>The BTN reply all.</value>
			public MenuItem BtnReplyAll { get; private set; }
			/// <summary>
			/// Gets the BTN forward.
			/// </summary>
			/// <value>The BTN forward.</value>
			public MenuItem BtnForward { get; private set; }
			/// <summary>
			/// Gets the BTN edit.
			/// </summary>
			/// <value>The BTN edit.</value>
			public MenuItem BtnEdit { get; private set; }
			/// <summary>
			/// Gets the name of the folder.
			/// </summary>
			/// <value>The name of the folder.</value>
			public string FolderName { get; private set; }
			/// <summary>
			/// Gets the message ID.
			/// </summary>
			/// <value>The message ID.</value>
			public uint MessageID { get; private set; }
			/// <summary>
			/// Gets the resource owner username.
			/// </summary>
			/// <value>The resource owner username.</value>
			public string ResourceOwnerUsername { get; private set; }
			/// <summary>
			/// Gets a value indicating whether this instance is shared.
			/// </summary>
			/// <value><c>true</c> if this instance is shared; otherwise, <c>false</c>.</value>
			public bool IsShared { get; private set; }
			/// <summary>
			/// Gets the row number.
			/// </summary>
			/// <value>The row number.</value>
			public string RowNumber { get; private set; }
			/// <summary>
			/// Gets a value indicating whether [spool message].
			/// </summary>
			/// <value><c>true</c> if [spool message]; otherwise, <c>false</c>.</value>
			public bool SpoolMessage { get; private set; }
			/// <summary>
			/// Gets a value indicating whether this <see cref="GenerateHeaderParams"/> is preview.
			/// </summary>
			/// <value><c>true</c> if preview; otherwise, <c>false</c>.</value>
			public bool Preview { get; private set; }
			/// <summary>
			/// Gets a value indicating whether this instance is message archive message.
			/// </summary>
			/// <value>
			/// <c>true</c> if this instance is message archive message; otherwise, <c>false</c>.
			/// </value>
			public bool IsMessageArchiveMessage { get; private set; }
		}
	}
}
