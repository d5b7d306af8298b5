/*
 * Handles mail sent to a mailing list address and to a list command address, and records bounces
 * against a list's subscribers. The constructor looks up the list's manager and records the
 * received-data stats. Process then runs its checks in a fixed order: unsubscribe by subject,
 * disabled list, password, size limit and posting rights. Each failed check either sends a
 * templated reply through the spool or drops the message. An allowed post is filed in the list's
 * "Previously Sent Messages" folder and handed to the list's FeedSubscribers. That call invokes
 * WriteMessageToSpool once per subscriber, which rebuilds the MIME parts and writes an .eml/.hdr
 * pair. The static ProcessCommand finds the first command line in the text parts and runs
 * subscribe, unsubscribe, list, help or set. Shared state: the static mailman and spoolManager,
 * and the processedRecipients counter that carries over from the subscriber callbacks to the sent
 * stats.
 */
#region Imports
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using EvbeDex.Common;
using EvbeDex.Common.MIME;
using EvbeDex.Common.Text;
using Encoder = EvbeDex.Common.Text.Encoder;
using EvbeDex.ZallaLio.Mime;
using MimePart = EvbeDex.ZallaLio.Mime.MimePart;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;
using EvbeDex.ZallaLio.MailStore.Stats;
using ZallaLio.Config.MailingLists;
using ZallaLio.Config.Logging;
#endregion

namespace EvbeDex.ZallaLio.RelayServer.MailingList
{
	/// <summary>
	/// Processes a mail-list, parse its vars, pass out email messages
	/// </summary>
	/// <exception cref="System.Exception">if failed to retrieve the mailing list</exception>
	public class MailingListProcessor
	{
		#region Declarations
        /// <summary>
        /// Process-wide Mailman from Mailman.Get(), shared by every instance and by the static
        /// ProcessCommand; it supplies list, domain and mailbox lookups, stats, events and server
        /// settings.
        /// </summary>
        private static readonly Mailman mailman = Mailman.Get();
        /// <summary>
        /// One SpoolManager shared by all instances; its NextPath is the directory that every reply
        /// and every per-subscriber copy is written into.
        /// </summary>
        private static readonly SpoolManager spoolManager = new SpoolManager();

        /// <summary>
        /// Event id passed to FireEvent when a permitted post is about to be distributed.
        /// </summary>
        private const int ListScannedEventId = 20003;
        /// <summary>
        /// Written as the "messageType" line of every .hdr file produced by WriteMessageToSpool.
        /// </summary>
        private const int ListSpoolMessageType = 5;

        /// <summary>
        /// Parsed incoming message; its FilePath is cloned for each subscriber and its MIME parts
        /// are re-emitted by WriteParts.
        /// </summary>
        private readonly MimeReader message;
		private readonly MailingListManager list;

		/// <summary>
		/// Full list address given to the constructor; it is the sender of replies, the owner key
		/// for mailbox and stats calls, and is split at '@' for the scan event.
		/// </summary>
		private readonly string listAddress = "";
        /// <summary>
        /// Return path from the spool header file; used as the From/Sender source when the message
        /// has no From header and passed to the Reply-To computation.
        /// </summary>
        private readonly string returnPath = "";

		/// <summary>
		/// Static, so its value is shared by every call of ExtractCommandLine across all instances;
		/// it holds the text part currently being scanned for a command.
		/// </summary>
		private static string textPart = "";

		private readonly SpoolMessage spoolMessage;
		/// <summary>
		/// Count of subscriber copies whose .eml and .hdr files were both written;
		/// WriteMessageToSpool increments it and ReportMessageDataSent multiplies the message size
		/// by it.
		/// </summary>
		private int processedRecipients;

        /// <summary>
        /// Source of per-list reply templates (subject and body format strings), rooted at the
        /// domain path.
        /// </summary>
        private readonly SystemMessageRepository _systemMessageRepository;

        /// <summary>
        /// Only stores the repository; the public constructor chains here so the repository exists
        /// before the list lookup can throw.
        /// </summary>
        private MailingListProcessor(SystemMessageRepository systemMessageRepository)
        {
            _systemMessageRepository = systemMessageRepository;
        }

        /// <summary>
        /// Creates a new instance of MailingListProcessor
        /// </summary>
        /// <param name="message">The message being processed</param>
        /// <param name="domainPath">Path to the domain's folder</param>
        /// <param name="address">Address of the list being processed</param>
        /// <exception cref="System.Exception">If the list could not be retrieced</exception>
        public MailingListProcessor( SpoolMessage message, string domainPath, string address ) : this(new SystemMessageRepository(domainPath))
        {
            // The spool message is kept whole because its header file supplies the return path,
            // the authentication state and the size used by the stats.
            spoolMessage = message;
            this.message = message.Message;
            returnPath = message.HeaderFile.ReturnPath;
            listAddress = address;

            // The list manager must exist; if it doesn't, the constructor throws before any
            // received stats are recorded.
            if( !mailman.GetMailingListManager( listAddress, out list ) )
                throw new Exception( string.Format( "Failed to retrieve the list '{0}'", listAddress ) );

            // Received stats are recorded once per constructed processor, whether Process later
            // distributes, rejects or ignores the message.
            ReportMessageDataRecieved();
        }
		#endregion

		/// <summary>
		/// Process a mailling list accordding to data in the database 
		/// </summary>
		public void Process()
		{
			// Only the first From address is used; if the header holds none, fromAddress stays
			// empty and the later checks and replies work with the empty string.
			var fullAddress = new RFC2822AddressLine( message.Header[ "from" ] );
			var fromAddress = "";
			if( fullAddress.Addresses.Length > 0 )
			{
				fromAddress = string.Format( "{0}@{1}", fullAddress.Addresses[ 0 ].localPart, fullAddress.Addresses[ 0 ].domain );
			}
			// Handle unsubscribing via the subject line
			if( list.List.AllowUnsubscribeViaSubject && message.Header[ "subject" ].Trim().ToLowerInvariant() == "unsubscribe" )
			{
				list.UnsubscribeSubscribers( new [] {fromAddress}, ListSubscriberType.Subscriber );
				list.UnsubscribeSubscribers( new [] {fromAddress}, ListSubscriberType.Digest );
				// Send them an email pending unsubscription
				if( list.List.SendUnsubscribeEmail )
				{
					// Template subject and body are formatted with {0} set to the list address.
					var email = _systemMessageRepository.GetSystemMessage( list.List.ID, SystemMessageType.UnsubscribeEmail );
					SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listAddress, new[] {fromAddress}, string.Format( email.Subject, listAddress ), new string[0], string.Format( email.Value, listAddress ) );
				}
				return;
			}

			// Handle disabled list (only when replying to a message with a return path)
			if( list.List.Disabled && !list.List.DisableListErrorReplies && message.Header.ReturnPath.HasValue() )
			{
				// Only reached when error replies are enabled and the message carries a
				// Return-Path; the message is then dropped after the reply is spooled.
				var email = _systemMessageRepository.GetSystemMessage( list.List.ID, SystemMessageType.DisabledListEmail );
				SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listAddress, new [] {fromAddress}, string.Format( email.Subject, listAddress ), new string[0], string.Format( email.Value ) );
				return;
			}

			// Handle incorrect password
			if( list.List.RequirePassword )
			{
				// The password is the text between "[:" and ":]" in the decoded subject, compared
				// case-sensitively with the configured one; a subject with no brackets yields ""
				// and fails unless the password is empty.
				var listPass = ExtractPassword( message.Header[ "subject" ] );
				if( listPass != list.List.Password )
				{
					if( !list.List.DisableListErrorReplies )
					{
						// Handle unsolicited errors (those without a return path)
						if( message.Header.ReturnPath.HasValue() )
						{
							var email = _systemMessageRepository.GetSystemMessage( list.List.ID, SystemMessageType.InvalidListPassword );
							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", listAddress, new [] {fromAddress}, string.Format( email.Subject, listAddress ), new string[0], string.Format( email.Value, listAddress ) );
						}
					}
					// A wrong password always ends processing, whether or not a reply was sent.
					return;
				}
			}
			// Handle too large a message
			if( list.List.MaxMessageSize > 0 &&
			    message.Size/1024 >= list.List.MaxMessageSize )
			{
				// Handle unsolicited errors (those without a return path)
				if( !list.List.DisableListErrorReplies )
				{
					if( message.Header.ReturnPath.HasValue() )
					{
						var email = _systemMessageRepository.GetSystemMessage( list.List.ID, SystemMessageType.MaxMessageSizeExceeded );
						// Unlike the other replies, this body is formatted with the size limit
						// rather than the list address.
						SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", listAddress, new [] {fromAddress}, string.Format( email.Subject, listAddress ), new string[0], string.Format( email.Value, list.List.MaxMessageSize ) );
					}
				}
				// An oversized message always stops here, whether or not a reply was sent.
				return;
			}

			// if the fromAddress is a subscriber, email list
			if( list.CanPost( fromAddress ) ) // has specific address for this list
			{
				// Log list scan event
				try
				{
					// The scan event is fired only when the list address splits into exactly two
					// pieces at '@'; its "fromaddress" is the envelope return path, not the From
					// header; any exception is swallowed so distribution still goes ahead.
					var splitList = listAddress.Split( '@' );
					if( splitList.Length == 2 )
					{
						var args = new List<EvbeDex.Events.EventArgument>
						           	{
						           		new EvbeDex.Events.EventArgumentString( "domain", splitList[ 1 ] ),
						           		new EvbeDex.Events.EventArgumentString( "listname", splitList[ 0 ] ),
						           		new EvbeDex.Events.EventArgumentString( "fromaddress", spoolMessage.HeaderFile.ReturnPath )
						           	};
						mailman.eventManager.FireEvent( ListScannedEventId, args );
					}
				}
				catch( Exception ){}

				// Start Processing List Message
				{
					// The log-store copy is made first because its IMAP uid is passed to
					// FeedSubscribers; the uid is 0 when the mailbox could not be used.
					var logId = CopyMessageToLogStore();

					// FeedSubscribers calls WriteMessageToSpool once per subscriber along with
					// throttle watchers; each call that completes increments processedRecipients.
					list.FeedSubscribers( WriteMessageToSpool, logId );

					if( list.List.EnableDigest )
						CopyMessageToDigestBox();

					// Runs after all subscribers have been fed, so the recipient count used for
					// the sent stats is final.
					ReportMessageDataSent();
				}

			}
			// Handle unauthorized recipient errors
			else if( !list.List.DisableListErrorReplies )
			{
				// Handle unsolicited errors (those without a return path)
				if( message.Header.ReturnPath.HasValue() )
				{
					// Sent to the From address only when error replies are enabled and the message
					// has a Return-Path; otherwise an unauthorised post is dropped silently.
					var email = _systemMessageRepository.GetSystemMessage( list.List.ID, SystemMessageType.InsufficientPostingPrivleges );
					SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", listAddress, new [] {fromAddress}, string.Format( email.Subject, listAddress ), new string[0], string.Format( email.Value, listAddress ) );
				}
			}
		}

		/// <summary>Writes a copy of the list message for one subscriber into the spool</summary>
		/// <param name="subscriber"></param>
        /// <param name="messagesCountWatcher"> </param>
        /// <param name="messagesBandwidthWatcher"> </param>
        private void WriteMessageToSpool(ListSubscriber subscriber, ThrottleWatcher messagesCountWatcher, ThrottleWatcher messagesBandwidthWatcher)
        {
            // The count watcher gets 1 before anything else, so a null subscriber or a copy that
            // later fails is still counted.
            if (messagesCountWatcher != null)
            {
                messagesCountWatcher.ReportValue(1);
            }

			// Gets a unique .eml/.hdr file pair
            string uniqueMessageFileName = mailman.GetUniqueSpoolFileName();
            // The .eml body file and the .hdr control file share this base name in the spool
            // directory.
            string tempFile = Path.Combine( spoolManager.NextPath, uniqueMessageFileName );
			var messageFilePath = tempFile + ".eml";
			var headerFilePath = tempFile + ".hdr";

			// Passed on as the domain for the bounce address and for variable parsing in the body.
			var localDomain = Parser.StripDomain( listAddress );

			var fromList = new StringBuilder();

			var mlVarParser = new MailingListVariableParser( subscriber );

			// Message-id log file under the configured log path, written at the configured
			// message-id log level.
			var logFilePath = Path.Combine( mailman.settings.PathSettings.logPath, "messageid.log" );
			var log = new EvbeDex.ZallaLio.MailStore.Log( logFilePath, mailman.settings.LogSettings.messageIDLogLevel );

			// A null subscriber ends the call after the watcher report, with no files written and
			// no count added.
			if( subscriber == null )
				return;

			fromList.Append( subscriber.EmailAddress );
			// Any exception stops work for this subscriber only; the handler deletes an .eml that
			// has no matching .hdr, so no body is left without its control file, and
			// processedRecipients is not incremented.
			try
			{

				// A new MessageCloner is built from the spool file on every call, and only its
				// header is edited for this subscriber.
				var newMessage = new MessageCloner( message.FilePath );

				var messageGuid = string.Format( "<{0}_{1}@{2}>", Environment.TickCount, uniqueMessageFileName, mailman.settings.ServerSettings.hostName );
				var listId = string.Format( "<listid.{0}.{1}.{2}>", list.List.ListAddress, uniqueMessageFileName, mailman.settings.ServerSettings.hostName );
				newMessage.header[ "Message-id" ] = messageGuid;			// Overwrite Message-id
				newMessage.header[ "List-Id" ]    = listId;
				newMessage.header[ "X-Mailing-List" ] = list.List.ListAddress + "@" + mailman.settings.ServerSettings.hostName;
				// The password is stripped before variables are parsed and before the prefix
				// check, so the prefix test sees the cleaned subject.
				newMessage.header[ "Subject" ] = StripPassword( newMessage.header[ "subject" ] );
				newMessage.header[ "Subject" ] = mlVarParser.ParseSubject( newMessage.header[ "subject" ] );

                // The list subject is prepended only if it isn't already present; with a prefix
                // "[news]", the subject "Re: [news] Hi" is left unchanged instead of gaining a
                // second prefix.
                if (list.List.PrependSubject && newMessage.header["subject"].IndexOf(list.List.Subject) == -1)
					newMessage.header[ "Subject" ] = string.Format( "{0} {1}", list.List.Subject, newMessage.header[ "subject" ] );

				newMessage.header[ "Reply-to" ] = list.GetMessageReplyToAddress( returnPath );
				newMessage.header[ "Precedence" ] = "list";

				// Sender must be computed before From is overwritten on the next line, since both
				// are derived from the original From header (or the return path when From is
				// missing).
				newMessage.header[ "Sender" ] = list.GetMessageFromAddress( newMessage.header[ "From" ] ?? returnPath );
                newMessage.header["From"] = list.GetMessageFromAddress(newMessage.header["From"] ?? returnPath);
				// To is worked out per subscriber from that subscriber's address and the original
				// To header.
				newMessage.header[ "To" ] = list.GetMessageToAddress( subscriber.EmailAddress, newMessage.header[ "To" ] );

				// The id's format always gives more than three characters; the Substring removes
				// the surrounding angle brackets for the log entry.
				if( messageGuid.Length > 3 )
				{
					log.Add( string.Format( "[{3}] ID: {0} Sender: {1} Recipients: {2}", messageGuid.Substring( 1, messageGuid.Length - 2 ), list.List.ModeratorAddress,
					                        fromList, uniqueMessageFileName ), LogLevels.Detailed );
					log.Flush();
				}

                // The body is written first; the bandwidth watcher receives the byte length of
                // this subscriber's .eml file.
                using( var sw = new StreamWriter(messageFilePath, false, Encoding.Default) )
				{
                    var header = newMessage.header.ToString();
                    WriteMessageParts(message, header, sw, subscriber, localDomain);
                    if (messagesBandwidthWatcher != null)
                        messagesBandwidthWatcher.ReportValue(sw.BaseStream.Length);
				}

				// The .hdr file is written only after the .eml succeeds; it lists the "Written"
				// marker, the bounce address for the subscriber, the recipient, an auth line, the
				// list and the message type.
				using( var sw = new StreamWriter( headerFilePath, false, Encoding.Default ) )
				{
					sw.WriteLine( "Written " );
					sw.WriteLine( BounceAddressGenerator.GetForSubscriber(subscriber, list.List, localDomain ));
					sw.WriteLine( fromList.ToString() );
					// The auth line names the authenticated sender when there is one, and
					// otherwise the list moderator's address.
					if( spoolMessage.HeaderFile.IsAuthenticated )
						sw.WriteLine( string.Format( "auth: {0}", spoolMessage.HeaderFile.AuthenticatedUser ) );
					else
						sw.WriteLine( string.Format( "auth: {0}", list.List.ModeratorAddress ) );
					sw.WriteLine( string.Format( "list: {0}", listAddress ) );
					sw.WriteLine( string.Format( "messageType: {0}", ListSpoolMessageType ) );
				}

				// Counted only after both files are written, so the sent stats reflect completed
				// copies.
				processedRecipients++;
			}
			catch
			{
				// If it throws it, tell to cleanup
				if( !File.Exists( headerFilePath ) && File.Exists( messageFilePath ) )
					File.Delete( messageFilePath );
			}
		}

		/// <summary>
		/// Recursion starts at the main part with notParent false, so the rewritten top-level
		/// header string is the one emitted.
		/// </summary>
		private void WriteMessageParts( MimeReader messageReader, string header, TextWriter sw, ListSubscriber subscriber, string domainName )
		{
			// recusive part, rewrite all message parts
			WriteParts( messageReader, messageReader.MainPart, header, sw, false, subscriber, domainName );
		}

		#region Message Part Writer

		/// <summary>
		/// Handles three cases: multipart parts are recursed, text parts are decoded and rebuilt as
		/// UTF-8 Base64, and any other part is copied raw with its header.
		/// </summary>
		private void WriteParts( MimeReader messageReader, MimePart mimePart, string header, TextWriter writer, bool notParent, ListSubscriber subscriber, string domainName )
		{
			var mlVarParser = new MailingListVariableParser( subscriber );
			// For a multipart part the supplied header is written (the rewritten one at the top,
			// "" when nested), and the boundary comes from the Content-Type parameter or, failing
			// that, from the regex below.
			if( mimePart.Header.ContentType.ToLowerInvariant() == "multipart" )
			{
				writer.Write( header );
				// Captures the characters after "boundary=" up to a quote, whitespace, ';' or '$';
				// for example `boundary="b1x"; x=y` yields "b1x".
				var reg = new Regex( "boundary=\"?([^$\\s;\"]*)" );
				var boundary = "";
				var mimeHeaderField = mimePart.Header[ "content-type" ];
				if( mimeHeaderField != null )
					boundary = mimeHeaderField[ "boundary" ];
				else
				{
					// Match the boundary inside the message
					var matched = reg.Match( mimePart.Header.Text );
					// Put it into the boundary string
					boundary = matched.Groups[ 1 ].ToString();
				}

				// A nested multipart gets only a freshly written Content-Type line with its
				// boundary, since its header argument is "".
				if( notParent )
				{
					writer.WriteLine("Content-Type: multipart/" + mimePart.Header.ContentSubtype + ";\r\n\tboundary=\"" + 
						boundary + "\"\r\n" );
				}

				// Writes a fixed preamble, then each child part after a "--boundary" delimiter,
				// then the closing "--boundary--".
				writer.WriteLine( "This is a multi-part message in MIME format.\r\n" );
				// Recusivly processes all of the message parts
				foreach( MimePart part in mimePart.Parts )
				{
					writer.Write( string.Format( "\r\n--{0}\r\n", boundary ) );
					WriteParts( messageReader, part, "", writer, true, subscriber, domainName );
				}

				writer.Write( string.Format( "\r\n--{0}--\r\n", boundary ) );

				return;
			}
			if( mimePart.Header.ContentType.ToLowerInvariant() == "text" )
			{
				// Stupid RCF2822 class using single strings internally makes this fun
				var contentType = GetTransferEncoding( mimePart );
				var encoding = GetEncoding( mimePart );

				var part = messageReader.ExtractPart( mimePart );

				var plainText    = mimePart.Header.ContentSubtype.EqualsInvariant( "plain" );
				var htmlText = mimePart.Header.ContentSubtype.EqualsInvariant( "html" );

				// Every plain, html or other text part is rebuilt as UTF-8 with Base64 transfer
				// encoding, whatever its original encoding.
				var newParamPart = new EvbeDex.Common.MIME.MimePart( "text", mimePart.Header.ContentSubtype, Encoding.UTF8.CodePage, MIMETransferEncoding.Base64 );
				// Headers are copied except Content-Type and Content-Transfer-Encoding, which the
				// new part sets itself; a nested part copies its own fields, while a top-level
				// text part copies from the rewritten header, so the list headers survive; any
				// exception during copying is swallowed.
				try
				{
					if( notParent )
					{
						foreach( MimeHeaderField tempHeader in mimePart.Header.Fields )
								if( tempHeader.Name.ToLowerInvariant() != "content-type" &&
									tempHeader.Name.ToLowerInvariant() != "content-transfer-encoding" )
									newParamPart.SetHeader( tempHeader.Name, tempHeader.UnfoldedValue );
					}
					else
					{
						var tempHeader = new MimeHeader( ref header, "text", mimePart.Header.ContentSubtype );

						foreach( MimeHeaderField tempHeader2 in tempHeader.Fields )
								if( tempHeader2.Name.ToLowerInvariant() != "content-type" &&
									tempHeader2.Name.ToLowerInvariant() != "content-transfer-encoding" )
									newParamPart.SetHeader( tempHeader2.Name, tempHeader2.UnfoldedValue );

					}
				}
				catch
				{
				}

				// Quoted-printable and Base64 bodies are decoded using the part's charset; any
				// other transfer encoding is used as extracted.
				if( contentType.ToLowerInvariant() == "quoted-printable" )
				{
					part = TextEncodingConverter.DecodeQuotedPrintable( part, encoding );
				}
				else if( contentType.ToLowerInvariant() == "base64" )
				{
					part = TextEncodingConverter.DecodeMimePartBase64( part, encoding );
				}


				// If it is a text part, insert the custom header and trailer texts
				if( plainText || htmlText )
				{
					// Header and trailer text is added only to plain and html parts: html gets the
					// raw template joined with "<br />", while plain gets the template after
					// HtmlConverter.HtmlToPlainText.
					if( list.List.UseHeader )
					{
						var fileHeader = list.GetFileText( SystemMessageType.Header ).Value;
						if( htmlText )
							part = fileHeader + "<br />" + part;
						else
							part = HtmlConverter.HtmlToPlainText(fileHeader) + part;
					}

					if( list.List.UseTrailer )
					{
						var fileTrailer = list.GetFileText( SystemMessageType.Footer ).Value;
						if( htmlText )
							part += "<br />" + fileTrailer;
						else
							part += HtmlConverter.HtmlToPlainText(fileTrailer);
					}
				}

				// Variables are replaced after the header and trailer are added, so variables
				// inside those templates are substituted too; htmlText tells the parser which kind
				// of part it is handling.
				part = mlVarParser.Parse( part, messageReader, domainName, htmlText );
				newParamPart.Data = part;
				writer.Write( newParamPart.ToString() );
				return;
			}

			// Write the message part
            if (mimePart != messageReader.MainPart)
				writer.Write( mimePart.Header.Text );
			else
				writer.Write( header );
			writer.Write( messageReader.ExtractPart( mimePart ) );
		}

		// Returns the content-transfer-encoding of maildata 
		private static string GetTransferEncoding( MimePart mimePart )
		{
			// if not found, assume 7bit
			try
			{
				// Any exception while reading the header leads to the "7bit" return below.
				return mimePart.Header[ "Content-Transfer-Encoding" ].PrimaryValue;
			}
			catch
			{
			}

			return "7bit";
		}

		/// <summary>
		/// The charset parameter is read with quotes and spaces trimmed, and the last "charset"
		/// parameter wins; the default is iso-8859-1, and an unknown name makes GetEncoding throw,
		/// leaving Encoding.Default.
		/// </summary>
		private static Encoding GetEncoding( MimePart mimePart )
		{
			// Default to ISO-8859-1, close enough to IE defaults
			var charset = "iso-8859-1";

			try
			{
				foreach( MimeHeaderFieldParameter param in mimePart.Header[ "Content-Type" ].Parameters )
					if( param.Attribute.EqualsInvariant( "charset" ) )
						charset = param.Value.Trim( '\"', ' ' );
			}
			catch
			{
			}

			// Attempt to find the proper encoding
			var encoding = Encoding.Default;
			try
			{
				encoding = Encoding.GetEncoding( charset );
			}
			catch
			{
			}

			return encoding;
		}

		#endregion

        /// <summary>
        /// Copies the message to the log store
        /// </summary>
        /// <returns>Returns the imap uid of the message</returns>
        private uint CopyMessageToLogStore()
        {
            // Returns 0 when access is refused and a mailbox manager already exists; when no
            // manager exists, a new one is built with Inbox, Digest and "Previously Sent Messages"
            // folders; access is released in finally whenever a mailbox was obtained or created.
            MailboxManager mailbox = null;
            var messageFileName = Path.GetFileName(message.FilePath);

            try
            {
                if (mailman.RequestMailbox(listAddress, messageFileName, false, out mailbox) != MailboxAccessReplyType.OK)
                {
                    if( !mailman.GetMailboxManager( listAddress, out mailbox ) )
                    {
						mailbox = new MailboxManager(listAddress, list.ListDirectory);
						mailbox.Rebuild();
						mailbox.CreateMailbox("Inbox");
						mailbox.CreateMailbox("Digest");
						mailbox.CreateMailbox("Previously Sent Messages");
						mailbox.Save();

					}
                    else
                        return 0;
                }

                // The stored copy carries headers with the subject password removed.
                var headers = GetHeadersWithStrippedPassword();
				// The folder is looked up and, if it is missing, created before use.
				var box = mailbox.GetMailbox( "Previously Sent Messages" );
				// ReSharper disable HeuristicUnreachableCode
				if( box == null )
				{
					mailbox.CreateMailbox( "Previously Sent Messages" );
					box = mailbox.GetMailbox( "Previously Sent Messages" );
				}
				// ReSharper restore HeuristicUnreachableCode

				uint uid = 0;
				box.AddMessage(message.FilePath, new MessageFlags(false, false, false, false, false, false, true), ref headers, out uid);
                return uid;
            }
            finally
            {
                if (mailbox != null)
                    mailbox.ReleaseAccess(messageFileName);
            }
        }

        /// <summary>
        /// Follows the same mailbox access pattern as CopyMessageToLogStore but adds the message to
        /// the Digest folder, and simply returns when access is refused on an existing manager.
        /// </summary>
        private void CopyMessageToDigestBox()
        {
            MailboxManager mailbox = null;
            var messageFileName = Path.GetFileName(message.FilePath);
            var mailboxFolder = "Digest";

            try
            {
                if (mailman.RequestMailbox(listAddress, messageFileName, false, out mailbox) != MailboxAccessReplyType.OK)
                {
					if( !mailman.GetMailboxManager( listAddress, out mailbox ) )
					{
						mailbox = new MailboxManager(listAddress, list.ListDirectory);
						mailbox.Rebuild();
						mailbox.CreateMailbox("Inbox");
						mailbox.CreateMailbox("Digest");
						mailbox.CreateMailbox("Previously Sent Messages");
						mailbox.Save();
					}
                    else
                        return;
                }

                var headers = GetHeadersWithStrippedPassword();
                mailbox.AddMessage(message.FilePath, mailboxFolder, message.Size, true, ref headers);
            }
            finally
            {
                if (mailbox != null)
                    mailbox.ReleaseAccess(messageFileName);
            }
        }

		/// <summary>
		/// Returns the headers from the spool messages with the password (if any) stripped
		/// </summary>
		/// <returns></returns>
		private string GetHeadersWithStrippedPassword()
		{
            // The header is re-parsed so that only the Subject is replaced, with StripPassword,
            // before it is serialised again.
            var headerText = spoolMessage.Message.Header.ToString();
			var headers = new RFC2822Header( headerText );
			headers[ "subject" ] = StripPassword( headers[ "subject" ] );
			headerText = headers.ToString();
			return headerText;
		}

        /// <summary>
        /// Reports that a mailing list data was received
        /// </summary>
        private void ReportMessageDataRecieved()
        {
            // Records the message size and one incoming message at the global, domain and
            // list-address level; the size is cast to int for the domain and user stats, and any
            // exception is swallowed.
            try
            {
                string domainName = Parser.StripDomain(listAddress);

                mailman.AddMessageDataReceivedStat(spoolMessage.Size);
                mailman.AddDomainStat(domainName, DomainStatType.MessageDataReceived, (int)spoolMessage.Size);
                mailman.AddDomainStat(domainName, DomainStatType.MessagesIn, 1);

                mailman.AddUserStat(listAddress, UserStatType.MessageDataReceived, (int)spoolMessage.Size);
                mailman.AddUserStat(listAddress, UserStatType.MessagesIn, 1);
            }
            catch { }
        }

        /// <summary>
        /// Reports that a mailing list sent out data
        /// </summary>
        private void ReportMessageDataSent()
        {
            // If no subscriber copy was written, no sent stats are recorded.
            if (processedRecipients == 0) return;

            try
            {
                string domainName = Parser.StripDomain(listAddress);
                // Total bytes equal recipients times message size; for example, 3 copies of 2000
                // bytes give 6000. The product is held as a long, the global stat gets it in full,
                // and the domain and user stats get it capped at int.MaxValue.
                long messageSize = processedRecipients*spoolMessage.Size;
                int messageSizeInt = messageSize > int.MaxValue ? int.MaxValue : (int) messageSize;

                mailman.AddMessageDataSentStat(messageSize);
                mailman.AddDomainStat(domainName, DomainStatType.MessageDataSent, messageSizeInt);
                mailman.AddDomainStat(domainName, DomainStatType.MessagesOut, processedRecipients);

                mailman.AddUserStat(listAddress, UserStatType.MessageDataSent, messageSizeInt);
                mailman.AddUserStat(listAddress, UserStatType.MessagesOut, processedRecipients);
            }
            catch { }
        }

		#region Misc

		/// <summary>
		/// Decodes encoded words, then takes the first "[:" and the first ":]"; for "Hi [:pw1:]",
		/// start is 3 and end is 8, giving Substring(5, 3) = "pw1". Without both markers in that
		/// order it returns "".
		/// </summary>
		private static string ExtractPassword( string subjectLine )
		{
			subjectLine = CommonTextConverter.FindAndDecodeWords( subjectLine );
			var start = subjectLine.IndexOf( "[:" );
			var end = start == -1 ? -1 : subjectLine.IndexOf( ":]" );
			if( end > start + 1 )
				return subjectLine.Substring( start + 2, end - start - 2 ).Trim();

			return "";
		}

		/// <summary>
		/// Notes whether the subject was header-encoded and in which charset, decodes it, cuts out
		/// the "[:...:]" span and re-encodes with the same charset; for example "[:pw1:] Hello"
		/// becomes "Hello".
		/// </summary>
		private static string StripPassword( string subjectLine )
		{
			string newSubjectLine = null;

			var headerChar = 0;
			var decodeSubject = CommonTextConverter.GetEncodingCharset( subjectLine, out headerChar );

			subjectLine = CommonTextConverter.FindAndDecodeWords( subjectLine );
			var lastPart = "";
			var start = subjectLine.IndexOf( "[:" );
			var end = start == -1 ? -1 : subjectLine.IndexOf( ":]" );
			if( end > start + 1 )
			{
				lastPart = subjectLine.Substring( 0, start ).Trim();
				lastPart += subjectLine.Substring( end + 2 ).Trim();
			}

			// When nothing remains around the markers, the text after ":]" is used if ":]" exists;
			// otherwise the decoded subject is returned unchanged.
			if( lastPart.Length > 0 )
				newSubjectLine = lastPart;
			else if( end != -1 )
				newSubjectLine = subjectLine.Substring( end + 2 ).Trim();
			else
				newSubjectLine = subjectLine;

			if( decodeSubject && headerChar != 0 )
			{
				var encodedResult = Encoder.EncodeHeaderString( newSubjectLine, headerChar, "" );
				return encodedResult.text;
			}

			return newSubjectLine;
		}

		#endregion

		#region Process Command
		/// <summary>
		/// Works statically: the domain is taken from the command address, a parseable From address
		/// is required, and the command is the first keyword line found in the text parts.
		/// </summary>
		public static void ProcessCommand( MimeReader message, string commandAddress, string authenticatedUser )
		{
			var domainName = Parser.StripDomain( commandAddress );

			Domain domain;
			if( !mailman.GetDomain( domainName, out domain ) )
				return;

			MailingListManager mml = null;
			var fromAddress = "";
			var listName = "";

			var systemMessageRepository = new SystemMessageRepository(domain.directory);

			var fullAddress = new RFC2822AddressLine( message.Header[ "from" ] );
			if( fullAddress.Addresses.Length > 0 )
				fromAddress = string.Format( "{0}@{1}", fullAddress.Addresses[ 0 ].localPart, fullAddress.Addresses[ 0 ].domain );

			// address must be valid
			if( fromAddress.Length == 0 )
				return;


			var cmdLine = ExtractCommandLine( message );
			var tokens = cmdLine.Split( ' ' );
			listName = tokens.Length > 1 ? Parser.StripUserName( tokens[ tokens.Length - 1 ] ) : "";

			// Only process the first command found
			if( listName.IsNullOrEmpty() )
			{
				// Default author commands
				if( tokens[ 0 ].EqualsInvariant( "list" ) )
				{
					var tempList = new StringBuilder();
					tempList.AppendFormat( "The following lists are available for {0}:<br /><br />", domain.name );
					foreach( var tMl in domain.ListDict.Values )
						tempList.AppendFormat( "{0}<br />", tMl.List.ListAddress );

					SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", commandAddress, new[] { fromAddress }, string.Format("Mailing lists for {0}", domain.name), new string[0], tempList.ToString() );
					return;
				}

				if( message.Header.ReturnPath.HasValue() )
				{
					var systemMessage = systemMessageRepository.DefaultHelpMessage;
					SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
				}
			}

			// Every command below needs the named list to exist; otherwise processing stops with
			// no reply.
			if( !domain.GetList( listName, out mml ) )
				return;

			// Matching is case-sensitive, but ExtractCommandLine has already lower-cased the line.
			switch( tokens[ 0 ] )
			{
				case "subscribe":
					if( tokens.Length > 1 )
					{
						// Rebuilt as ListAddress@domain and used as the reply sender and as the
						// {0} argument of the templates.
						listName = string.Format( "{0}@{1}", mml.List.ListAddress, domain.name );

						// Three subscription paths: closed lists reply with PrivateList; double
						// opt-in adds the address and sends a confirmation built for the first
						// returned subscriber (null if none); otherwise the address is added and
						// the optional welcome body comes from GetFileText instead of the
						// template.
						if( mml.List.DisableSubscriptions )
						{
							var subMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.PrivateList );
							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", listName, new[] {fromAddress}, string.Format( subMessage.Subject, listName ), new string[0], string.Format( subMessage.Value, listName ) );
						}
						else if( mml.List.DoubleOptIn )
						{
							var subscribers = mml.AddSubscribers( new [] {fromAddress}, ListSubscriberType.Subscriber );
							var fromSubscriber = subscribers.Count > 0 ? subscribers[ 0 ] : null;
							var factory = new DoubleOptInMessageFactory( domain.directory );
							var systemMessage = factory.GetDoubleOptInMessage( domain.name, fromSubscriber, mml.List );
							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listName, new[] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
						}
						else
						{
							mml.AddSubscribers( new [] {fromAddress}, ListSubscriberType.Subscriber );
							if( mml.List.SendSubscribeEmail )
							{
								var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.SubscribeMessage );
								SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listName, new[] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], mml.GetFileText( SystemMessageType.SubscribeMessage ).Value );
							}
						}
					}
					else
					{
						if( message.Header.ReturnPath.HasValue() )
						{
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpMessage );
							SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], systemMessage.Value );
						}
					}
					break;
				case "unsubscribe":
					if( tokens.Length > 1 && domain.GetList( listName, out mml ) )
					{
						listName = string.Format( "{0}@{1}", mml.List.ListAddress, domain.name );

						if( mml.List.ModeratorAddress == fromAddress.Trim().ToLowerInvariant() && mml.List.ModeratorAddress.EqualsInvariant( authenticatedUser ) && tokens.Length > 2 )
						{
							mml.UnsubscribeSubscribers( new[] { tokens[1] }, ListSubscriberType.Subscriber );
							mml.UnsubscribeSubscribers( new[] { tokens[1] }, ListSubscriberType.Digest );
							return;
						}

						// Ordinary path: the sender leaves both the regular and the digest
						// subscription, and an optional confirmation is sent.
						mml.UnsubscribeSubscribers( new [] {fromAddress}, ListSubscriberType.Subscriber );
						mml.UnsubscribeSubscribers( new [] {fromAddress}, ListSubscriberType.Digest );
						if( mml.List.SendUnsubscribeEmail )
						{
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.UnsubscribeEmail );
							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listName, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
						}
					}
					else
					{
						if( message.Header.ReturnPath.HasValue() )
						{
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpMessage );
							SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, systemMessage.Subject, new string[0], systemMessage.Value );
						}
					}
					break;
				case "list":
					if( tokens.Length > 1 && domain.GetList( listName, out mml ) )
					{
						listName = string.Format( "{0}@{1}", mml.List.ListAddress, domain.name );
						var subscribers = new StringBuilder();
						// Subscriber listing is sent only when the list allows it: the template
						// body, a blank line, then one address per line.
						if( !mml.List.DisableListCommand )
						{
							var subscriberList = mml.GetSubscribers();
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.ListCommand );
							subscribers.AppendFormat( systemMessage.Value, listName );
							subscribers.AppendFormat( "\r\n\r\n" );

							foreach( var subscriber in subscriberList )
								subscribers.AppendFormat( "{0}\r\n", subscriber.EmailAddress );

							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], subscribers.ToString() );
						}
						else
						{
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.NoListCommand );
							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", listName, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
						}
					}
					else
					{
						// The template's subject doubles as the heading of the body and, formatted
						// with the domain name, as the reply subject.
						var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.ListOfListsCommand );

						var lists = new StringBuilder();
						lists.AppendFormat( systemMessage.Subject, domain.name );
						lists.Append( "\r\n\r\n" );
						foreach( var tMl in domain.ListDict.Values )
							lists.AppendFormat( "{0}\r\n", tMl.List.ListAddress );

						SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, domain.name ), new string[0], lists.ToString() );
					}
					break;
				case "help":
					if( tokens.Length > 1 && domain.GetList( listName, out mml ) )
					{
						var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpResponse );
						listName = string.Format( "{0}@{1}", mml.List.ListAddress, domain.name );

						SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listName, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], systemMessage.Value );
					}
					else
					{
						var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpMessage );
						SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, systemMessage.Subject, new string[0], systemMessage.Value );
					}
					break;
				case "set":
					if( tokens.Length == 4 && tokens[ 1 ] == "mode" )
					{
						// Digest
						if( tokens[ 2 ] == "digest" )
						{
							listName = Parser.StripUserName( tokens[ 3 ] );

							if( domain.GetList( listName, out mml ) )
							{
								listName = string.Format( "{0}@{1}", mml.List.ListAddress, domain.name );

								// Digest mode is refused when the list has no digest or the sender
								// is not a subscriber; otherwise the address moves from regular to
								// digest delivery.
								if( !mml.List.EnableDigest )
								{
									var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.FailedToSetDigestMode );
									SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
								}
								else if( !mml.IsSubscriber( fromAddress ) )
								{
									var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.FailedToSetDigestMode );
									SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
								}
								else
								{
									var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.DigestModeSet );

									mml.UnsubscribeSubscribers( new [] {fromAddress}, ListSubscriberType.Subscriber );
									mml.AddSubscribers( new [] {fromAddress}, ListSubscriberType.Digest );

									SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listName, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
								}
							}
						}
						// Standard
						else if( tokens[ 2 ] == "standard" )
						{
							listName = Parser.StripUserName( tokens[ 3 ] );

							if( domain.GetList( listName, out mml ) )
							{
								listName = string.Format( "{0}@{1}", mml.List.ListAddress, domain.name );

								// Standard mode checks only subscription, then moves the address
								// from digest back to regular delivery.
								if( !mml.IsSubscriber( fromAddress ) )
								{
									var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.FailedToSetStandardMode );
									SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], systemMessage.Value );
								}
								else
								{
									mml.UnsubscribeSubscribers( new [] {fromAddress}, ListSubscriberType.Digest );
									mml.AddSubscribers( new [] {fromAddress}, ListSubscriberType.Subscriber );

									var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.SetStandardMode );
									SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, listName, new [] {fromAddress}, string.Format( systemMessage.Subject, listName ), new string[0], string.Format( systemMessage.Value, listName ) );
								}
							}
						}
						else
						{
							if( message.Header.ReturnPath.HasValue() )
							{
								var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpMessage );
								SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, systemMessage.Subject, new string[0], systemMessage.Value );
							}
						}
					}
					else
					{
						if( message.Header.ReturnPath.HasValue() )
						{
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpMessage );
							SpoolMessage.AddMultipartMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, systemMessage.Subject, new string[0], systemMessage.Value );
						}
					}
					break;
				default:
					// Any unrecognised keyword gets the help message, but only when error replies
					// are enabled and a Return-Path exists.
					if( !mml.List.DisableListErrorReplies )
					{
						if( message.Header.ReturnPath.HasValue() )
						{
							var systemMessage = systemMessageRepository.GetSystemMessage( mml.List.ID, SystemMessageType.HelpMessage );
							SpoolMessage.AddMessageToSpool(spoolManager.NextPath, "", commandAddress, new [] {fromAddress}, systemMessage.Subject, new string[0], systemMessage.Value );
						}
					}
					break;
			}
		}

		/// <summary>
		/// Collects text parts in document order, descending only into multipart/mixed and
		/// multipart/alternative; other multipart subtypes are skipped with everything inside them.
		/// </summary>
		private static void GetTextParts( ArrayList partList, MimePart mimePart )
		{
			// only text parts and multipart mixed and alternative are collected
			if( mimePart.Header.ContentType.ToLowerInvariant() == "multipart" )
			{
				if( mimePart.Header.ContentSubtype.ToLowerInvariant() == "mixed" ||
				    mimePart.Header.ContentSubtype.ToLowerInvariant() == "alternative" )
				{
					foreach( MimePart mPart in mimePart.Parts )
						GetTextParts( partList, mPart );
				}
			}
			else if( mimePart.Header.ContentType.ToLowerInvariant() == "text" )
			{
				partList.Add( mimePart );
			}
		}

		/// <summary>
		/// Replacement order matters: line and block tags become line breaks or separators, HEAD
		/// and STYLE blocks are removed with their contents before the generic tag strip,
		/// blank-line runs are collapsed and non-breaking spaces become spaces;
		/// "&lt;p&gt;Hi&lt;br&gt;there&lt;/p&gt;" becomes "\r\n\r\nHi\r\nthere".
		/// </summary>
		private static string HTMLToPlainText( string html )
		{
            // ReSharper disable RedundantEscapeInString
			var CRLF = new Regex( "\\<br\\s*/?\\>", RegexOptions.IgnoreCase );
			var P = new Regex( "\\<p\\>", RegexOptions.IgnoreCase );
			var HR = new Regex( "\\<hr[^>]*\\>", RegexOptions.IgnoreCase );
			var TABLE = new Regex( "\\<\\/?\\s*table[^>]*\\>", RegexOptions.IgnoreCase );
			var TR = new Regex( "\\<\\/tr[^>]*\\>", RegexOptions.IgnoreCase );
			var TD = new Regex( "\\<\\/td[^>]*\\>", RegexOptions.IgnoreCase );
			var FONT = new Regex( "\\<\\/font[^>]*\\>", RegexOptions.IgnoreCase );
			var HEAD = new Regex( "\\<HEAD[^>]*\\>[\\s\\S]*?\\</HEAD[^>]*\\>" , RegexOptions.IgnoreCase );
			var STYLE = new Regex( "\\<STYLE[^>]*\\>[\\s\\S]*?\\</STYLE[^>]*\\>" , RegexOptions.IgnoreCase );
			var TAG = new Regex( "\\<[^>]*\\>", RegexOptions.IgnoreCase );
			var MULTLINE = new Regex( "\\r\\n\\s+\\r\\n", RegexOptions.IgnoreCase );
            // ReSharper restore RedundantEscapeInString

			html = CRLF.Replace( html, "\r\n" );
			html = P.Replace( html, "\r\n\r\n" );
			html = HR.Replace( html, "\r\n----------------------------------------\r\n" );
			html = TABLE.Replace( html, "\r\n" );
			html = TR.Replace( html, "\r\n" );
			html = FONT.Replace( html, " " );
			html = TD.Replace( html, "\t " );
			html = HEAD.Replace( html, "" );
			html = STYLE.Replace( html, "" );
			html = TAG.Replace( html, "" );
			html = MULTLINE.Replace( html, "\r\n\r\n" );
			html = html.Replace( '\xA0', ' ' );

			return html;
		}

		/// <summary>
		/// Scans the text parts in order and returns the first matching line, lower-cased, or "" if
		/// none matches.
		/// </summary>
		private static string ExtractCommandLine( MimeReader message )
		{
			var secondaryPart = "";

			// Attempt to extract a command from the text parts of the message
			var textParts = new ArrayList();
			// recusively pass out all text-part of an email (that implies the fact you can have multiple text-part
			GetTextParts( textParts, message.MainPart );

			// text parts will hold all fetched mail parts
			var readParts = (MimePart[])textParts.ToArray( typeof( MimePart ) );

			foreach( var mimePart in readParts )
			{
				var contentType = "7bit";
				try
				{
					// Any exception while reading the transfer encoding leaves it as "7bit", so
					// the part is used as extracted.
					contentType = mimePart.Header[ "Content-Transfer-Encoding" ].PrimaryValue;
				}
				catch
				{
				}

				// Decoding always assumes UTF-8 whatever the declared charset; quoted-printable
				// soft line breaks are removed first.
				textPart = message.ExtractPart( mimePart );

				if( contentType.ToLowerInvariant() == "quoted-printable" )
					textPart = TextEncodingConverter.DecodeString( textPart.Replace( "=\r\n", string.Empty ),
					                                               EncodingSubtype.QuotedPrintable, Charset.UTF8 );
				else if( contentType.ToLowerInvariant() == "base64" )
					textPart = TextEncodingConverter.DecodeString( textPart, EncodingSubtype.Base64, Charset.UTF8 );

				// Convert the HTML
				if( mimePart.Header.ContentSubtype.ToLowerInvariant() == "html" )
					// convert the string to plain text
					textPart = HTMLToPlainText( textPart );

				// Clean it up a little bit
				textPart = Regex.Replace( textPart, "\\x20+", " " );
				textPart = Regex.Replace( textPart, "\\r", "\n" );
				textPart = Regex.Replace( textPart, "\\n+", "\n" );

				// Loop through the textPart
				var lines = textPart.Trim().Split( "\r\n".ToCharArray() );
				foreach( var sline in lines )
				{
					// A line matches by prefix, so "set " needs its trailing space, while
					// "subscribe", "help" and "list" also match longer words that start with them.
					var line = sline.Trim().ToLowerInvariant();
					if( line.StartsWith( "subscribe" ) ||
					    line.StartsWith( "unsubscribe" ) ||
					    line.StartsWith( "set " ) ||
					    line.StartsWith( "help" ) ||
					    line.StartsWith( "list" ) )
					{
						secondaryPart = line;
						return secondaryPart;
					}
				}
			}

			// Return the command we parsed
			return secondaryPart;

		}
		#endregion

        /// <summary>
        /// Looks up the domain and then the list named in the bounce details, stopping silently if
        /// either is missing, and increments the bounce count for the identified subscriber.
        /// </summary>
        public void ProcessBounce(BounceAddressDetails details)
        {
            Domain domain = null;
            if (!mailman.GetDomain(details.DomainName, out domain))
                return;

            MailingListManager manager = null;
            if (!domain.GetList(details.ListName, out manager))
                return;

            manager.IncrementBounce(details.BounceAddressIdentifier, domain);
        }

    }
}
