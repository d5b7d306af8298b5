/*
 * Answers IMAP FETCH data items for one stored message, writing every response fragment as bytes
 * through a caller-supplied feeder delegate. GetPart upper-cases the requested item, strips a
 * .PEEK marker (which keeps the Seen flag from being set) and clears the Recent flag. It then
 * either answers simple items directly or hands BODY[section] forms to GetComplexPart, which
 * parses the section and may descend into nested MIME parts through ExtractSubSection. Content
 * goes out as a literal: a prefix ending in {count} and CRLF, then exactly that many bytes, taken
 * from header text in memory or from the stored file through FeedMessage or FeedMessagePart. BODY
 * and BODYSTRUCTURE are built recursively as parenthesized lists, and the INTERNALDATE text is
 * computed once per wrapper and cached.
 */
using System;
using System.Collections;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using EvbeDex.Compression;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.Spam;
using EvbeDex.MailSigning;
using EvbeDex.Standards;
using EvbeDex.Common.Delegates;
using EvbeDex.Licensing;
using RFC2822Header = EvbeDex.ZallaLio.Mime.RFC2822Header;
using RFC2822AddressLine = EvbeDex.ZallaLio.Mime.RFC2822AddressLine;
using RFC2822HeaderField = EvbeDex.ZallaLio.Mime.RFC2822HeaderField;

namespace EvbeDex.ZallaLio.MailStore
{
	public class ImapMessageWrapper
	{
		/// <summary>
		/// Sink for all response bytes; every branch of GetPart writes only through this delegate,
		/// so the wrapper builds no response of its own.
		/// </summary>
		MessageByteFeederDelegate byteFeeder;
		MailMessage message;

		#region Constructors

		public ImapMessageWrapper(MailMessage message, MessageByteFeederDelegate byteFeeder)
		{
			this.message = message;
			this.byteFeeder = byteFeeder;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Forwards to the stored delegate so a method group can be handed to FeedMessage and
		/// FeedMessagePart.
		/// </summary>
		public void ByteFeeder(byte[] bytes)
		{
			byteFeeder(bytes);
		}

		public void GetPart(string partItem)
		{
			string response;
			bool peekModeEnabled = false;
			int peekIndex = 0;

			// RFC822.PEEK is rewritten first so that the generic .PEEK strip below turns it into
			// BODY[], and the reply uses that name.
			if (partItem.ToUpperInvariant() == "RFC822.PEEK")
				partItem = "BODY.PEEK[]";

			peekIndex = partItem.ToUpperInvariant().IndexOf(".PEEK");
			if (peekIndex != -1)
			{
				peekModeEnabled = true;
				// Removes the five characters of ".PEEK" wherever they occur, e.g.
				// "BODY.PEEK[HEADER]" has peekIndex 4 and becomes "BODY[HEADER]".
				partItem = partItem.Substring(0, peekIndex) + partItem.Substring(peekIndex + 5);
			}

			// The prefix keeps the caller's original case and spacing and is echoed back in
			// replies, while partItem is normalized only for matching.
			string responsePrefix = partItem;
			string partValue = "";
			partItem = partItem.Trim().ToUpperInvariant();

			// Since they asked for a message part, the message must have been seen by the user,
			//   and is no longer 'recent'
			message.Flags.isRecent = false;

			switch (partItem)
			{
				case "BODY":
					partValue = string.Format("BODY {0}", GetBody(message.MainPart));
                    byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "BODY[]":
					// Literal header: the byte count is message.Size, and FeedMessage must then
					// deliver exactly that many bytes after the CRLF.
					response = string.Format("{0} {{{1}}}\r\n", responsePrefix, message.Size);
                    byteFeeder(Encoding.Default.GetBytes(response));
                    message.FeedMessage(ByteFeeder);
					// Seen is set only after the content has been fed, and only when the request
					// was not a peek.
					if (!peekModeEnabled)
						message.Flags.isSeen = true;
					break;
				case "BODYSTRUCTURE":
					partValue = string.Format("BODYSTRUCTURE {0}", GetBodyStructure(message.MainPart));
                    byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "ENVELOPE":
					GetEnvelope(message.Header, out partValue);
                    byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "RFC822":
					// A peeked RFC822 fetch is answered under the name BODY[], matching the
					// rewrite done at the top of the method.
					if (peekModeEnabled)
						responsePrefix = "BODY[]";
					response = string.Format("{0} {{{1}}}\r\n", responsePrefix, message.Size);
                    byteFeeder(Encoding.Default.GetBytes(response));
					message.FeedMessage(ByteFeeder);
					if (!peekModeEnabled)
						message.Flags.isSeen = true;
					break;
				case "RFC822.HEADER":
					// The header text is wrapped by ImapHelper.WrapInLiteral rather than by the
					// inline {count} form that the other branches build.
					partValue = string.Format("{0} {1}", responsePrefix, ImapHelper.WrapInLiteral(message.Header.ToString()));
                    byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "RFC822.SIZE":
					partValue = string.Format("{0} {1}", responsePrefix, message.Size);
					byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "RFC822.TEXT":
					if (!peekModeEnabled)
						message.Flags.isSeen = true;
					break;
				case "FLAGS":
					// Each set flag adds one system-flag item, in a fixed order; with no flags set
					// the builder produces whatever empty list it renders.
					ParenthesizedListBuilder listBuilder = new ParenthesizedListBuilder();
					if (message.Flags.isDeleted)
						listBuilder.AddItem("\\DELETED");
					if (message.Flags.isSeen)
						listBuilder.AddItem("\\SEEN");
					if (message.Flags.isReceiptChecked)
						listBuilder.AddItem("\\RECEIPTCHECKED");
					if (message.Flags.isAnswered)
						listBuilder.AddItem("\\ANSWERED");
					if (message.Flags.isFlagged)
						listBuilder.AddItem("\\FLAGGED");
					if (message.Flags.isDraft)
						listBuilder.AddItem("\\DRAFT");
					if (message.Flags.isRecent)
						listBuilder.AddItem("\\RECENT");

					partValue = string.Format("FLAGS {0}", listBuilder.ToString());
                    byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "INTERNALDATE":
					partValue = String.Format("INTERNALDATE \"{0}\"", InternalDateStr);
					byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				case "UID":
					partValue = string.Format("UID {0}", message.Uid.ToString());
                    byteFeeder(Encoding.Default.GetBytes(partValue));
					break;
				// Any other item, such as BODY[...] with a section, marks the message seen unless
				// peeking and is then parsed by GetComplexPart.
				default:
					if (!peekModeEnabled)
						message.Flags.isSeen = true;
					GetComplexPart(partItem);
					break;
			}
		}

		#endregion

		#region Private Methods

		#region Message Part Methods

		/// <summary>
		/// The returned envelope lists ten items in order: date, subject, from, sender, reply-to,
		/// to, cc, bcc, in-reply-to and message-id. The sender slot is filled with the From value.
		/// </summary>
		private void GetEnvelope(RFC2822Header header, out string partValue)
		{
			//		 int					Required?	Description
			// 0: date					YES			Value of Date field
			// 1: subject				NO			Value of Subject field
			// 2: from					NO			Comma separated list: Display Name, source-route, local-part, host
			// 3: sender				NO			Comma separated list: Display Name, source-route, local-part, host
			// 4: reply-to				NO			Comma separated list: Display Name, source-route, local-part, host
			// 5: to					NO			Comma separated list: Display Name, source-route, local-part, host
			// 6: cc					NO			Comma separated list: Display Name, source-route, local-part, host
			// 7: bcc					NO			Comma separated list: Display Name, source-route, local-part, host
			// 8: in-reply-to			NO			Value of In-Reply-To field
			// 9: message-id			NO			Value of Message-ID field

			string subject = header["subject"];

			// The round trip through ASCII replaces every non-ASCII character with '?', so the
			// subject sent is plain 7-bit text.
			byte[] subjectBytes = Encoding.ASCII.GetBytes(subject);
			subject = Encoding.ASCII.GetString(subjectBytes);
			// The subject is always quoted, so an empty subject becomes a pair of double quotes
			// rather than NIL.
			subject = QuoteWrap(subject);

			string date = header["date"];
			string from = AddressWrap(header["from"]);
			string replyTo = AddressWrap(header["reply-to"]);
			string to = AddressWrap(header["to"]);
			string cc = AddressWrap(header["cc"]);
			string bcc = AddressWrap(header["bcc"]);
			string inReplyTo = AddressWrap(header["inReplyTo"]);
			string messageId = header["message-id"];

			// When the message has no Date header, the cached INTERNALDATE text is used instead.
			if (date.Length == 0)
				date = InternalDateStr;
			date = QuoteWrap(date);

			// An empty Message-ID is sent as the atom NIL, while a present one is quoted.
			if (messageId.Length == 0)
				messageId = "NIL";
			else
				messageId = QuoteWrap(messageId);

			partValue = string.Format("ENVELOPE ({0} {1} {2} {3} {4} {5} {6} {7} {8} {9})", date, subject, from, from, replyTo, to, cc, bcc, inReplyTo, messageId);
		}

		private void GetComplexPart(string partItem)
		{
			StringBuilder httpWriter = null;
			string response = "";

				// Items that do not start with BODY produce no output here.
				if (partItem.StartsWith("BODY"))
				{
					string partValue;
					byte[] literal;
					// The parsed section supplies the section name, its arguments, the reply name
					// (responseItem), and the partial-fetch startOffset and maxBytes used below.
					BodySection bodySection = ImapParser.ParseBodySection(partItem);
					switch (bodySection.sectionName)
					{
						case "HEADER":
							response = message.Header.ToString();
							// The count is of the bytes Encoding.Default sends for the text.
							literal = Encoding.Default.GetBytes(response);
							// The count is taken from the encoded byte array, not the string
							// length, so the literal stays correct if Encoding.Default uses more
							// than one byte per character.
							partValue = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, literal.Length);
							byteFeeder(Encoding.Default.GetBytes(partValue));
							byteFeeder(literal);
							break;
						case "HEADER.FIELDS":
							httpWriter = new StringBuilder();
							// Fields are emitted in the order they were requested; names the
							// header does not contain are skipped.
							foreach (string fieldName in bodySection.sectionArgs)
							{
								RFC2822HeaderField field = message.Header.GetField(fieldName);
								if (field != null)
									httpWriter.AppendFormat("{0}\r\n", field);
							}
							// The trailing blank line ends the header block and is included in the
							// literal count.
							httpWriter.Append("\r\n");
							literal = Encoding.Default.GetBytes(httpWriter.ToString());
							partValue = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, literal.Length);
							byteFeeder(Encoding.Default.GetBytes(partValue));
						    byteFeeder(literal);
							break;
						case "HEADER.FIELDS.NOT":
							httpWriter = new StringBuilder();
							bool exclude = false;
							foreach (RFC2822HeaderField field in message.Header.Fields)
							{
								exclude = false;
								for (int i = 0; i < bodySection.sectionArgs.Length; i++)
								{
									// Matching is case-insensitive, so requesting "subject"
									// excludes a field named "Subject".
									if (bodySection.sectionArgs[i].ToUpperInvariant() == field.Name.ToUpperInvariant())
									{
										exclude = true;
										break;
									}
								}
								if (!exclude)
									httpWriter.AppendFormat("{0}\r\n", field.ToString());
							}
							httpWriter.Append("\r\n");
							literal = Encoding.Default.GetBytes(httpWriter.ToString());
							partValue = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, literal.Length);
							byteFeeder(Encoding.Default.GetBytes(partValue));
							byteFeeder(literal);
							break;
						case "TEXT":
							// startOffset is clamped into 0..BodySize so the computed range never
							// starts past the body.
							int textOffset = ClampOffset(bodySection.startOffset, message.MainPart.BodySize);
							// FeedMessagePart positions are relative to the main part's header
							// start. For example, a header starting at file position 1000, a body
							// at 1400 and offset 10 give position 410.
							int startPosition = message.MainPart.BodyStartFilePosition - message.MainPart.HeaderStartFilePosition + textOffset;
							// The size is capped by maxBytes and by what remains after the offset.
							// For example, BodySize 500 and maxBytes 100 give 100, and offset 450
							// gives 50.
							int responseSize = Math.Max(0, Math.Min(bodySection.maxBytes, message.MainPart.BodySize - textOffset));

							// Response must start with the size of the message being sent

							partValue = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, responseSize);
							byteFeeder(Encoding.Default.GetBytes(partValue));

							// Send the message part
							message.FeedMessagePart(byteFeeder, startPosition, responseSize);
							break;
						case "MIME":
							// MIME sends the main part's header text from memory, counted in
							// encoded bytes like the HEADER case.
							byte[] sendBytes = Encoding.Default.GetBytes(message.MainPart.Header.Text);
							partValue = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, sendBytes.Length);
							byteFeeder(Encoding.Default.GetBytes(partValue));
							byteFeeder(sendBytes);
							break;
						case "SUBSECTION":
							ExtractSubSection(partItem, bodySection);
							break;
					}
				}
		}

		/// <summary>
		/// Resolves a section path such as "2.1.MIME" to a nested part and sends either its MIME
		/// header or a byte range of it.
		/// </summary>
		private void ExtractSubSection(string partItem, BodySection bodySection)
		{
			MimePart messagePart = message.MainPart;
			string extentPart;
			int intVal, startPosition, responseSize, partOffset;
			bool headerSelected = false;
			bool textSelected = false;
			bool mimeSelected = false;

			// Find mime part by selected nested sections

			for (int i = 0; i < bodySection.sectionArgs.Length; i++)
			{
				// Arguments are read left to right: numeric ones descend one level into Parts, and
				// the first non-numeric argument selects a subsection and ends the walk.
				extentPart = bodySection.sectionArgs[i].Trim().ToUpperInvariant();
				try
				{
					intVal = Convert.ToInt32(extentPart);
					// Section numbers are 1-based, so "2" picks Parts[1]. A number that fails to
					// parse or is out of range throws, is caught, and falls through to the switch
					// below.
					messagePart = messagePart.Parts[intVal - 1];
					continue;
				}
				catch { }
				switch (extentPart)
				{
					case "HEADER":
						headerSelected = true;
						break;
					case "TEXT":
						textSelected = true;
						break;
					case "MIME":
						mimeSelected = true;
						break;
				}
				// This break is reached only for non-numeric arguments (including out-of-range
				// numbers), so messagePart stays at the deepest part resolved so far.
				break;
			}

			// check if the header or text was selected
			// if so, return an error
			if (headerSelected)
				return;

			if (textSelected)
				return;

			// check if the mime section was selected
			// if so, return just the mime portion
			if (mimeSelected)
			{
				byte[] sendBytes = Encoding.Default.GetBytes(messagePart.Header.Text);
				extentPart = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, sendBytes.Length);
                byteFeeder(Encoding.Default.GetBytes(extentPart));
				byteFeeder(sendBytes);
				return;
			}

			// With no section arguments, the range is taken over the whole stored message,
			// starting at its first byte.
			if (bodySection.sectionArgs.Length == 0)
			{
				// means the rfc822 data was fetched

				partOffset = ClampOffset(bodySection.startOffset, message.Size);
				startPosition = partOffset;
				responseSize = Math.Min(bodySection.maxBytes, message.Size - partOffset);
			}
			else
			{
				partOffset = ClampOffset(bodySection.startOffset, messagePart.BodySize);
				// As in the TEXT case, the position is the nested part's body start, made relative
				// to the main part's header start, plus the clamped offset.
				startPosition = messagePart.BodyStartFilePosition - message.MainPart.HeaderStartFilePosition + partOffset;
				responseSize = Math.Min(bodySection.maxBytes, messagePart.BodySize - partOffset);
			}

			// A negative maxBytes could still make the size negative, so it is floored at zero
			// before being announced in the literal.
			if (responseSize < 0)
				responseSize = 0;

			// Response must start with the size of the message being sent
			extentPart = string.Format("{0} {{{1}}}\r\n", bodySection.responseItem, responseSize);
            byteFeeder(Encoding.Default.GetBytes(extentPart));

			// Send the message part
			message.FeedMessagePart(ByteFeeder, startPosition, responseSize);
		}

		/// <summary>
		/// Keeps a partial-fetch offset within 0..size, treating a negative size as 0. For example,
		/// (50, 30) gives 30, (-5, 30) gives 0 and (10, -1) gives 0.
		/// </summary>
		private static int ClampOffset(int offset, int size)
		{
			if (size < 0)
				size = 0;
			if (offset < 0)
				return 0;
			return Math.Min(offset, size);
		}

		private void GetMessagePartHeader(MimePart mimePart)
		{
			if (mimePart.Header.ContentType.Trim().ToLowerInvariant() != "message" &&
			   mimePart.Header.ContentSubtype.Trim().ToLowerInvariant() != "rfc822")
			   return;
		}

		private void GetMessagePartText(MimePart mimePart)
		{
			if (mimePart.Header.ContentType.Trim().ToLowerInvariant() != "message" &&
			   mimePart.Header.ContentSubtype.Trim().ToLowerInvariant() != "rfc822")
			   return;
		}

		#endregion

		#region Body and BodyStructure

		/// <summary>
		/// Builds the non-extensible BODY form recursively. A multipart becomes the list of its
		/// children's bodies followed by its subtype; any other part becomes type, subtype,
		/// parameters, id, description, encoding, size, and a line count for TEXT parts.
		/// </summary>
		private string GetBody(MimePart mimePart)
		{
			ParenthesizedListBuilder listBuilder = new ParenthesizedListBuilder();
			string contentType = RFC2822Helper.EnQuote(mimePart.Header.ContentType);
			string contentSubType = RFC2822Helper.EnQuote(mimePart.Header.ContentSubtype);
			string contentTransferEncoding = "\"7bit\"";
			string contentId = "NIL";
			string contentDescription = "NIL";

			// ContentType has already been enquoted, so the comparison includes the quote
			// characters.
			if (contentType.ToUpperInvariant() == "\"MULTIPART\"")
			{
				// mime type
				for (int i = 0; i < mimePart.Parts.Count; i++)
					listBuilder.AddItem(GetBody(mimePart.Parts[i]));

				// content subtype
				listBuilder.AddItem(contentSubType);

				return listBuilder.ToString();
			}

			// build body-fld-param:

			ArrayList bodyFieldParams = new ArrayList();

			// Each of these fields, when present, replaces a default: NIL for id and description,
			// "7bit" for the transfer encoding.
			MimeHeaderField contentTransferEncodingField = mimePart.Header["content-transfer-encoding"];
			MimeHeaderField contentIdField = mimePart.Header["content-id"];
			MimeHeaderField contentDescriptionField = mimePart.Header["content-description"];

			if (contentIdField != null)
				contentId = RFC2822Helper.EnQuote(contentIdField.PrimaryValue);

			if (contentDescriptionField != null)
				contentDescription = RFC2822Helper.EnQuote(contentDescriptionField.PrimaryValue);

			if (contentTransferEncodingField != null)
				contentTransferEncoding = RFC2822Helper.EnQuote(contentTransferEncodingField.PrimaryValue);

			// Parameters are gathered from every header field of the part, not only Content-Type,
			// as alternating quoted attribute and value strings.
			for (int i = 0; i < mimePart.Header.Fields.Count; i++)
			{
				MimeHeaderField field = mimePart.Header.Fields[i];
				for (int j = 0; j < field.Parameters.Count; j++)
				{
					MimeHeaderFieldParameter parm = field.Parameters[j];
					bodyFieldParams.Add(RFC2822Helper.EnQuote(parm.Attribute));
					bodyFieldParams.Add(RFC2822Helper.EnQuote(parm.Value));
				}
			}

			// build the parenthesized list

			// mime type
			listBuilder.AddItem(contentType);

			// content subtype
			listBuilder.AddItem(RFC2822Helper.EnQuote(contentSubType));

			// body-parameters
			if (bodyFieldParams.Count > 0)
			{
				listBuilder.StartNewList();
				listBuilder.AddGroup(bodyFieldParams);
				listBuilder.CloseList();
			}
			else if (contentType.ToUpperInvariant() == "\"TEXT\"" && contentSubType.ToUpperInvariant() == "\"PLAIN\"")
			{
				listBuilder.StartNewList();
				listBuilder.AddItem("\"charset\"");
				listBuilder.AddItem("\"us-ascii\"");
				listBuilder.CloseList();
			}
			else // mimedecode sends NIL for body fields parameters
			{
				listBuilder.AddItem("NIL");
			}

			// content id
			listBuilder.AddItem(contentId);

			//content description
			listBuilder.AddItem(contentDescription);

			// content encoding
			listBuilder.AddItem(contentTransferEncoding);

			// Body size in octets
			listBuilder.AddItem(mimePart.BodySize.ToString());

			// Add the lines if it is type TEXT
			if (contentType.ToUpperInvariant() == "\"TEXT\"")
				listBuilder.AddItem(mimePart.BodyLineCount.ToString());

			return listBuilder.ToString();
		}

		/// <summary>
		/// Builds the extensible BODYSTRUCTURE form. It follows GetBody but adds a boundary
		/// parameter list, disposition and language for multiparts, and md5, disposition and
		/// language placeholders for leaf parts.
		/// </summary>
		private string GetBodyStructure(MimePart mimePart)
		{
			ParenthesizedListBuilder listBuilder = new ParenthesizedListBuilder();
			string contentType = RFC2822Helper.EnQuote(mimePart.Header.ContentType);
			string contentSubType = RFC2822Helper.EnQuote(mimePart.Header.ContentSubtype);
			string contentTransferEncoding = "\"7bit\"";
			string contentId = "NIL";
			string contentDescription = "NIL";

			if (contentType.ToUpperInvariant() == "\"MULTIPART\"")
			{
				// mime type
				for (int i = 0; i < mimePart.Parts.Count; i++)
					listBuilder.AddItem(GetBodyStructure(mimePart.Parts[i]));

				// content subtype
				listBuilder.AddItem(contentSubType);

				// Make a new list for the mime boundary
				listBuilder.StartNewList();
				listBuilder.AddItem("\"boundary\"");
				// The boundary is read from the Content-Type field's boundary parameter and
				// quoted.
				listBuilder.AddItem(RFC2822Helper.EnQuote(mimePart.Header["content-type"]["boundary"]));
				listBuilder.CloseList();

				// Disposition (could be part of mime headers, which we don't support right now)
				listBuilder.AddItem("NIL");

				// Language (mime header)
				listBuilder.AddItem("NIL");

				// Removes the space between adjacent parenthesized lists in the built string, so
				// child structures appear back to back as ")(".
				return listBuilder.ToString().Replace(") (", ")(");
			}


			// build body-fld-param:

			ArrayList bodyFieldParams = new ArrayList();

			MimeHeaderField contentTransferEncodingField = mimePart.Header["content-transfer-encoding"];
			MimeHeaderField contentIdField = mimePart.Header["content-id"];
			MimeHeaderField contentDescriptionField = mimePart.Header["content-description"];

			if (contentIdField != null)
				contentId = RFC2822Helper.EnQuote(contentIdField.PrimaryValue);

			if (contentDescriptionField != null)
				contentDescription = RFC2822Helper.EnQuote(contentDescriptionField.PrimaryValue);

			if (contentTransferEncodingField != null)
				contentTransferEncoding = RFC2822Helper.EnQuote(contentTransferEncodingField.PrimaryValue);

			for (int i = 0; i < mimePart.Header.Fields.Count; i++)
			{
				MimeHeaderField field = mimePart.Header.Fields[i];
				for (int j = 0; j < field.Parameters.Count; j++)
				{
					MimeHeaderFieldParameter parm = field.Parameters[j];
					bodyFieldParams.Add(RFC2822Helper.EnQuote(parm.Attribute));
					bodyFieldParams.Add(RFC2822Helper.EnQuote(parm.Value));
				}
			}

			// build the parenthesized list

			// mime type
			listBuilder.AddItem(contentType);

			// content subtype
			listBuilder.AddItem(RFC2822Helper.EnQuote(contentSubType));

			// body-parameters
			if (bodyFieldParams.Count > 0)
			{
				listBuilder.StartNewList();
				listBuilder.AddGroup(bodyFieldParams);
				listBuilder.CloseList();
			}
			else if (contentType.ToUpperInvariant() == "\"TEXT\"" && contentSubType.ToUpperInvariant() == "\"PLAIN\"")
			{
				listBuilder.StartNewList();
				listBuilder.AddItem("\"charset\"");
				listBuilder.AddItem("\"us-ascii\"");
				listBuilder.CloseList();
			}
			else // mimedecode sends NIL for body fields parameters
			{
				listBuilder.AddItem("NIL");
			}

			// content id
			listBuilder.AddItem(contentId);

			//content description
			listBuilder.AddItem(contentDescription);

			// content encoding
			listBuilder.AddItem(contentTransferEncoding);

			// Body size in octets
			listBuilder.AddItem(mimePart.BodySize.ToString());

			// Add the lines if it is type TEXT
			if (contentType.ToUpperInvariant() == "\"TEXT\"")
				listBuilder.AddItem(mimePart.BodyLineCount.ToString());

			// for now, just put dummy stuff in
			listBuilder.AddItem("NIL"); // body-fld-md5
			// Every leaf part ends with these three NIL items after the size or line count.
			listBuilder.AddItem("NIL"); // body-fld-dsp
			listBuilder.AddItem("NIL");	// body-fld-lang

			return listBuilder.ToString();
		}

		#endregion

		#region Quote, Address, Format

		private string QuoteWrap(string text)
		{
			return RFC2822Helper.EnQuote(text);
		}

		/// <summary>
		/// Parses an address header into a list of address structures, or the atom NIL when nothing
		/// usable is found.
		/// </summary>
		private string AddressWrap(string address)
		{
			RFC2822AddressLine line = new RFC2822AddressLine(address);

			// A single address whose local part or domain is missing yields plain NIL instead of a
			// list containing NIL.
			if (line.Addresses.Length == 0 || (line.Addresses.Length == 1 && line.Addresses[0].ToParenthesizedList() == "NIL"))
				return "NIL";

			ParenthesizedListBuilder builder = new ParenthesizedListBuilder();

			for (int i = 0; i < line.Addresses.Length; i++)
			{
				string parList = line.Addresses[i].ToParenthesizedList();
				// The first entry is always kept, even when it is NIL, and later NIL entries are
				// dropped.
				if (i == 0 || parList != "NIL")
					builder.AddItem(parList);
			}

			builder.Close();

			return builder.ToString();
		}

		/// <summary>
		/// Returns English abbreviations from a fixed table, independent of the current culture's
		/// day names.
		/// </summary>
		private string GetEnglishDay(DateTime date)
		{
			switch (date.DayOfWeek)
			{
				case DayOfWeek.Monday:
					return "Mon";
				case DayOfWeek.Tuesday:
					return "Tue";
				case DayOfWeek.Wednesday:
					return "Wed";
				case DayOfWeek.Thursday:
					return "Thu";
				case DayOfWeek.Friday:
					return "Fri";
				case DayOfWeek.Saturday:
					return "Sat";
				case DayOfWeek.Sunday:
					return "Sun";
				default:
					return "Mon";
			}
		}

		/// <summary>
		/// Same fixed English table for month names, indexed by the 1-based month number.
		/// </summary>
		private string GetEnglishMonth(DateTime date)
		{
			switch (date.Month)
			{
				case 1:
					return "Jan";
				case 2:
					return "Feb";
				case 3:
					return "Mar";
				case 4:
					return "Apr";
				case 5:
					return "May";
				case 6:
					return "Jun";
				case 7:
					return "Jul";
				case 8:
					return "Aug";
				case 9:
					return "Sep";
				case 10:
					return "Oct";
				case 11:
					return "Nov";
				case 12:
					return "Dec";
				default:
					return "Jan";
			}
		}

		/// <summary>
		/// An empty string means the date has not been computed yet; once set, the cached text is
		/// reused for this wrapper.
		/// </summary>
		private string internalDateStr = "";
		private string InternalDateStr
		{
			get
			{
				if (internalDateStr == "")
				{
					TimeSpan gmtOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
					// The local UTC offset at the time of the call is used, not the offset in
					// effect at the message's internal date. A two-hour offset formats as "0200"
					// and gets a "+" prefix.
					string offset = String.Format("{0:d2}{1:d2}", gmtOffset.Hours, gmtOffset.Minutes);
					if (!offset.StartsWith("-"))
						offset = "+" + offset;
					DateTime receivedDateTime = message.InternalDate;
					// The day is not zero-padded, and the month name comes from the fixed English
					// table. The form is day-Mon-year, then the time and the offset.
					internalDateStr = String.Format("{0}-{1}-{2} {3} {4}", receivedDateTime.Day, GetEnglishMonth(receivedDateTime), receivedDateTime.Year, receivedDateTime.ToString("HH\\:mm\\:ss"), offset);
				}
				return internalDateStr;
			}
		}

		/// <summary>
		/// Formats the day name, unpadded day, month and four-digit year with the time, and adds no
		/// zone offset.
		/// </summary>
		public string GetEnglishDate(DateTime date)
		{
			return string.Format("{0}, {1} {2} {3}", GetEnglishDay(date), date.Day, GetEnglishMonth(date), date.ToString("yyyy HH:mm:ss"));
		}

		#endregion

		#endregion
	}
}
