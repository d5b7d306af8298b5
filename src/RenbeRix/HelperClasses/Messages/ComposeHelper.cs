using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Messages;
using ZallaLio.Config.SMTP;
using ZallaLio.Config.SmtpAccount;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Utility;
using Attendee = EvbeDex.Standards.Calendaring.Attendee;
using Encoder = EvbeDex.Common.Text.Encoder;
using HtmlConverter = EvbeDex.ZallaLio.MailStore.HtmlConverter;

namespace RenbeRix.HelperClasses.Messages
{
	public static class ComposeHelper
	{

		/// <summary>
		///     Parses a semicolon or comma delimited string of email addresses and removes and spaces that might be surrounding
		///     them.
		/// </summary>
		/// <param name="emails">    </param>
		/// <returns></returns>
		public static EmailAddress[] GetEmailAddresses(string emails)
		{
			return ParseEmailAddressesInternal(emails, true).ToArray();
		}

		private static IEnumerable<EmailAddress> ParseEmailAddressesInternal(string emails, bool doVerify)
		{
			IEnumerable<EmailAddress> emailAddresses = EmailParser.GetEmailAddressesFromString(emails.Trim(new[] { ' ', ';' }));
			if (doVerify)
			{
				emailAddresses = emailAddresses.Where(p => p.Address != null && p.Address.IndexOf('@') != -1 && EvbeDex.Common.Parser.VerifyEmail(p.Address));
			}

			return emailAddresses;
		}

		/// <summary>
		///     Parses the header value of the supplied message based on a known header name
		/// </summary>
		/// <param name="message">   </param>
		/// <param name="headerName">Do not include ":" after name</param>
		/// <returns></returns>
		private static string GetHeaderValue(MessageData message, string headerName)
		{
			int index = message.header.IndexOfInvariant(headerName + ":");

			if (index == -1)
				return null;

			string[] headerLine = message.header.Substring(index).Split(new[] { '\n' }, 2)[0].Trim().Split(new[] { ':' }, 2);

			if (headerLine.Length == 2)
				return (headerLine[1] ?? "").Trim();

			return null;
		}

		/// <summary>
		///     Parses a semicolon or comma delimited string of email addresses and removes and spaces that might be surrounding
		///     them.
		/// </summary>
		/// <param name="emails">    </param>
		/// <returns></returns>
		public static string[] ParseEmailAddresses(string emails)
		{
			return ParseEmailAddressesInternal(emails, false).Select(p => p.Address).ToArray();
		}

		/// <summary>
		///     Parses a semicolon or comma delimited string of email addresses and removes and spaces that might be surrounding
		///     them.
		/// </summary>
		/// <param name="emails">    </param>
		/// <returns></returns>
		public static string[] ParseAndVerifyEmailAddresses(string emails)
		{
			return ParseEmailAddressesInternal(emails, true).Select(p => p.Address).ToArray();
		}

		/// <summary>
		/// Formats a list of emails addresses to be encoded by the supplied encoding, for the From or To portions of a header. The encoding specified will be used 
		/// to change the characters that cannot be encoded in the encoding, so that the final header will be viewable on all platforms.
		/// </summary>
		/// <param name="emails"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public static string GetEncodedEmailAddressList(string emails, int encoding)
		{
			return String.Join(", ", ParseEmailAddressesInternal(emails, true).Select(p => p.FormatWithBracketsEncoded(encoding)).ToArray());
		}

		/// <summary>
		/// Formats a list of emails addresses to be in a string, with correct delimiters and everything.
		/// </summary>
		/// <param name="emails"></param>
		/// <returns></returns>
		public static string GetUnencodedEmailAddressList(string emails)
		{
			return String.Join(", ", ParseEmailAddressesInternal(emails, true).Select(p => p.FormatWithBrackets).ToArray());
		}

		/// <summary>
		/// The subject with the indicator (such as "re: ") in front, unless it already starts with
		/// one of the given indicators (case ignored).
		/// </summary>
		public static string AddIndicatorToSubject(string subject, string indicator, string[] existingIndicators)
		{
			subject = subject ?? "";
			foreach (string existing in existingIndicators)
			{
				if (subject.TrimStart().StartsWith(existing, StringComparison.OrdinalIgnoreCase))
					return subject;
			}
			return indicator + subject;
		}

		/// <summary>
		/// Extracts the values from our custom bcc header
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public static string ExtractBccInMessageHeader(MessageData message)
		{
			return (GetHeaderValue(message, "x-zallalio-bcc") ?? "").Trim();
		}

		/// <summary>
		/// Extracts the values from message header to determine if the email is flagged for followup or not
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public static bool ExtractMessageFollowUpInMessageHeader(MessageData message)
		{
			string msg = (GetHeaderValue(message, "X-ZallaLio-MarkedFollowup") ?? "").Trim();
			return msg == "1";
		}

		/// <summary>
		///     Determines if the email is a draft or not based on the header
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		public static string ExtractDraftParamsInMessageHeader(MessageData message)
		{
			return (GetHeaderValue(message, "X-ZallaLio-Draft") ?? "").Trim();
		}

		/// <summary>
		/// Gets the address that should be used for the sender based on the encoding, from list val, and display as. This function will take into account SMTP accounts and domain aliases.
		/// </summary>
		/// <param name="encoding"></param>
		/// <param name="userContactInfoDisplayAs"></param>
		/// <returns></returns>
		public static string GetFromAddress(int encoding, string userContactInfoDisplayAs, string fromListVal)
		{
			string address = Global.CurrentUser.EmailAddress;
			string displayAs = (userContactInfoDisplayAs ?? String.Empty).Trim();
			fromListVal = (fromListVal ?? String.Empty).Trim();

			string[] values = fromListVal.Split(':');
			switch (values[0].ToLowerInvariant())
			{
				case "domainalias":
					address = values[1];
					if (displayAs.EqualsInvariant(Global.CurrentUser.EmailAddress) && !displayAs.EqualsInvariant(address))
						displayAs = address;
					break;
				case "smtpaccount":
					SmtpAccountConfig smtpAccount = RemoteWrapper.GetUsersSmtpAccount(Global.CurrentUser, Global.CurrentUser.EmailAddress, values[1]);
					if (smtpAccount != null)
					{
						displayAs = smtpAccount.displayName;
						address = smtpAccount.emailAddress;
					}
					break;
			}

			string emailAddress = address;
			if (displayAs.Length > 0)
			{
				var encodedResult = Encoder.EncodeHeaderString(displayAs, encoding, "");
				emailAddress = String.Format("\"{0}\" <{1}>", encodedResult.text, address);
			}

			return emailAddress;
		}

		/// <summary>
		/// Returns the value in the fromListItems DropDown that is the best candidate for replying to a particular email
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="ddFromListItems"></param>
		/// <returns></returns>
		public static string DetermineBestFromAddress(MessageData msg, ListItemCollection ddFromListItems)
		{
			List<string> validEmailAddresses = new List<string>();
			validEmailAddresses.AddRange(ParseAndVerifyEmailAddresses(msg.to).Select(p => p.Trim().ToLowerInvariant()));
			validEmailAddresses.AddRange(ParseAndVerifyEmailAddresses(msg.cc ?? "").Select(p => p.Trim().ToLowerInvariant()));

			string userEmail = Global.CurrentUser.EmailAddress.Trim().ToLowerInvariant();
			if (validEmailAddresses.Contains(userEmail))
				return "Primary";

			string match = "Primary";
			foreach (ListItem item in ddFromListItems)
			{
				string addy = item.Text.Trim().ToLowerInvariant();
				if (validEmailAddresses.Contains(addy))
				{
					match = item.Value;
					break;
				}
			}

			return match;
		}

		/// <summary>
		/// Returns the value in the fromListItems DropDown that is the best candidate for replying to a particular email
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="ddFromListItems"></param>
		/// <returns></returns>
		public static string DetermineFriendlyBestFromAddress(MessageData msg, ListItemCollection ddFromListItems)
		{
			List<string> validEmailAddresses = new List<string>();
			validEmailAddresses.AddRange(ParseAndVerifyEmailAddresses(msg.to).Select(p => p.Trim().ToLowerInvariant()));
			validEmailAddresses.AddRange(ParseAndVerifyEmailAddresses(msg.cc ?? "").Select(p => p.Trim().ToLowerInvariant()));

			string userEmail = Global.CurrentUser.EmailAddress.Trim().ToLowerInvariant();
			if (validEmailAddresses.Contains(userEmail))
				return "Primary";

			string match = "Primary";
			foreach (ListItem item in ddFromListItems)
			{
				string addy = item.Text.Trim().ToLowerInvariant();
				if (validEmailAddresses.Contains(addy))
				{
					match = item.Text;
					break;
				}
			}

			return match;
		}

		/// <summary>
		/// Gets the signature based on the fromListVal selection
		/// </summary>
		/// <param name="fromListVal"></param>
		/// <returns></returns>
		public static string GetActiveSignature(string fromListVal)
		{
			string signature = "";
			string[] values = (fromListVal ?? "").Split(':');

			switch (values[0].Trim().ToLowerInvariant())
			{
				case "domainalias":
					if (values.Length > 1)
					{
						signature = Misc.SignatureHelper.GetDomainAliasSignature(values[1]);
					}
					break;
				case "smtpaccount":
					if (values.Length > 1)
					{
						signature = Misc.SignatureHelper.GetSmtpAccountSignature(values[1]);
					}
					break;
				default:
					signature = Misc.SignatureHelper.GetPrimarySignature();
					break;
			}

			return TextHelper.Trim(signature, new[] { "<br>", "<br />", "<br/>" });
		}

		/// <summary>
		/// Calls the store service to say that a message has been replied to
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="uid"></param>
		public static void MarkMessageAsRepliedTo(string folder, uint uid)
		{
			try
			{
				RemoteWrapper.StoreMessageFlags(Global.CurrentUser, Misc.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, folder, uid, new MessageFlagsUpdateData { IsReplied = MessageFlagUpdateType.True });
			}
			catch
			{
				//don't care if it fails
			}
		}

		/// <summary>
		/// Calls the store service to say that a message has been forwarded
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="uid"></param>
		public static void MarkMessageAsForwarded(string folder, uint uid)
		{
			try
			{
				RemoteWrapper.StoreMessageFlags(Global.CurrentUser, Misc.WebHelper.Current.ResourceOwnerUsername + "@" + Global.CurrentUser.Domain, folder, uid, new MessageFlagsUpdateData { IsForwarded = MessageFlagUpdateType.True });
			}
			catch
			{
				//don't care if it fails
			}
		}

		private static string HeaderReturnReceiptRecipient(MessageData message)
		{
			string receipt = GetHeaderValue(message, "disposition-notification-to");

			if (!receipt.HasValue())
				return "";

			int start = receipt.IndexOf('"') + 1;
			int end = receipt.LastIndexOf('"');
			return end >= start ? receipt.Substring(start, end - start) : receipt;
		}

		public static bool ReturnReceiptNeedsToBeSent(MessageData message)
		{
			return !message.isReceiptChecked && HeaderReturnReceiptRecipient(message).HasValue();
		}

		public enum MessagePriorities
		{
			High = 0,
			Normal = 1,
			Low = 2
		}

		public static MessagePriorities GetImportanceHeaderValue(MessageData message)
		{
			// Check the importance header first because importance is Outlook and newer for other mail clients
			string importanceHeaderValue = GetHeaderValue(message, "importance");
			if (importanceHeaderValue.HasValue())
			{
				switch (importanceHeaderValue.ToLowerInvariant())
				{
					case "low": return MessagePriorities.Low;
					case "high": return MessagePriorities.High;
				}
				return MessagePriorities.Normal;
			}

			// If not outlook, check the X-Priorty header for what it was set to
			string priorityheaderVal = GetHeaderValue(message, "x-priority");
			if (!priorityheaderVal.HasValue()) return MessagePriorities.Normal;

			if (priorityheaderVal.Contains("1") || priorityheaderVal.Contains("2")) return MessagePriorities.High;
			if (priorityheaderVal.Contains("4") || priorityheaderVal.Contains("5")) return MessagePriorities.Low;
			return MessagePriorities.Normal;
		}

		public static string GetMessagePriorityWeightHeader(MessagePriorities selectedMessagePriority)
		{
			switch (selectedMessagePriority)
			{
				case MessagePriorities.High: return "1 (Highest)";
				case MessagePriorities.Low: return "5 (Lowest)";
			}
			return "";
		}

		public static string GetMessagePriorityTextHeader(MessagePriorities selectedMessagePriority)
		{
			switch (selectedMessagePriority)
			{
				case MessagePriorities.High: return "High";
				case MessagePriorities.Low: return "Low";
			}
			return "";
		}

		public static string GetEmbeddedMessageContent(UserMailSettingsData settings, MessageData msg, bool plainTextOnly)
		{
			var sb = new StringBuilder();

			string POST_HEADER;
			string POST_HEADER_FULL;
			string msgRaw;

			//Get HTML or plain text formats
			string replyMessageIndicator = HttpUtility.HtmlEncode(settings.ReplyMessageIndicator) + " ";
			if (replyMessageIndicator == " ")
				replyMessageIndicator = "";

			bool hasCcField = string.IsNullOrEmpty(msg.cc) == false;

			// replying to a meeting request
			if (msg.mainPart.subType.EqualsInvariant("calendar"))
			{
				VCalendar cdr = VCalendar.Parse(msg.FindCalendarSubPart(msg.mainPart).GetDecodedString());
				CalendarEvent evt = cdr.GetMainEvent();
				if (evt != null)
				{
					//Read it in as a datetime and assume that it's in the timezone of the reader, just like in DisplayMessage.aspx
					//  Adjust it to the targetted timezone of the calendar item instead
					DateTime eventStart = cdr.Adjust(evt.DateStart, UserInformation.GetUserTimeZoneBias(evt.DateStart.Date));
					DateTime eventEnd = cdr.Adjust(evt.DateEnd, UserInformation.GetUserTimeZoneBias(evt.DateEnd.Date));

					//All Day Event?
					bool allDayEvent = evt.XMicrosoftCdoAllDayEvent || (eventStart.Date != eventEnd.Date && eventStart.TimeOfDay == TimeSpan.Zero && eventEnd.TimeOfDay == TimeSpan.Zero);

					string eventDateTimeLabel = eventStart.ToLongDateString();
					if (allDayEvent)
					{
						//Outlook displays the Day+1 of the end date being sent for all day events.
						DateTime allDayEnd = eventEnd.AddDays(-1);
						if (allDayEnd.Date > eventStart.Date)
							eventDateTimeLabel += " - " + eventEnd.AddDays(-1).ToLongDateString();
					}
					else
					{
						// Only display the recurrence rule for the US locale
						if (CultureInfo.CurrentUICulture.Name == "en-US")
						{
							eventDateTimeLabel += " " + evt.RRule.Describe(eventStart).Replace("<br>", " ");
						}
						else
						{
							eventDateTimeLabel += " " + eventStart.ToLongTimeString();
						}
					}

					string attendeeList = string.Empty;
					foreach (Attendee attendee in evt.AttendeeList)
					{
						if (!string.IsNullOrEmpty(attendee.CommonName))
							attendeeList += attendee.CommonName + ", ";
						else if (attendee.Address.StartsWithInvariant("MAILTO:"))
							attendeeList += attendee.Address.Substring(7) + ", ";
						else
							attendeeList += attendee.Address + ", ";
					}
					attendeeList = attendeeList.Trim(new[] { ',', ' ' });

					string organizer = evt.OrganizedBy.AddressStripped;

					if (!settings.ComposeMethod.EqualsInvariant("html") || (plainTextOnly))
					{
						POST_HEADER = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><div></div>" +
										  "----- {0} -----<br />" +
										  "{1}: {2}<br />" +
										  "{3}: {4}<br />" +
										  "{5}: {6}<br />" +
										  "{7}: {8}<br />" +
										  "{9}: {10}<br />" +
										  "{11}: {12}</span><br />";
					}
					else
					{
						POST_HEADER = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><div></div>" +
										  "----- {0} -----<br />" +
										  "<b>{1}:</b> {2}<br />" +
										  "<b>{3}:</b> {4}<br />" +
										  "<b>{5}:</b> {6}<br />" +
										  "<b>{7}:</b> {8}<br />" +
										  "<b>{9}:</b> {10}<br />" +
										  "<b>{11}:</b> {12}</span><br />";
					}

					sb.AppendFormat(POST_HEADER,
										GlobalStrings.OriginalAppointment,
										GlobalStrings.From,
										HttpUtility.HtmlEncode(organizer),
										GlobalStrings.Sent,
										HttpUtility.HtmlEncode(
											msg.internalDate.ToUniversalTime()
												.Add(UserInformation.GetUserTimeZoneBias(msg.internalDate.ToUniversalTime()))
												.ToString("f")),
										GlobalStrings.To,
										HttpUtility.HtmlEncode(attendeeList),
										GlobalStrings.Subject,
										HttpUtility.HtmlEncode(evt.Summary),
										GlobalStrings.When,
										HttpUtility.HtmlEncode(eventDateTimeLabel),
										GlobalStrings.Location,
										HttpUtility.HtmlEncode(evt.Location));

					return sb.ToString();
				}
			}

			if ((!settings.ComposeMethod.EqualsInvariant("html") || (plainTextOnly)))
			{
				bool isMsgPlainText;

				msgRaw = msg.GetPlainText(out isMsgPlainText, Encoder.GetEncoder(settings.TextEncoding).BodyName);
				if (!isMsgPlainText)
				{
					// this flag is no longer valid since we're only returning text
					msgRaw = HtmlConverter.HtmlToPlainText(msgRaw);
				}

				msgRaw = replyMessageIndicator + "<br />" + replyMessageIndicator +
							HttpUtility.HtmlEncode(msgRaw.Trim()).
								 Replace("\r\n", "<br />" + replyMessageIndicator);
				POST_HEADER = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><div></div>" +
								  "-------- {3} --------<br />" +
								  "{0}{1}<br />" +
								  "{2}</span><br />";

				POST_HEADER_FULL = "<span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><div></div>" +
														  "-------- {6} --------<br />" +
														  "{0}{8}: {1}<br />" +
														  "{0}{9}: {4}<br />" +
														  "{0}{10}: {2}<br />" +
														  (hasCcField ? "{0}{11}: {12}<br />" : "") +
														  "{0}{7}: {3}<br />" +
														  "{5}</span><br />";
			}
			else
			{
				bool isMsgHtml;
				msgRaw = msg.GetHTML(out isMsgHtml, Encoder.GetEncoder(settings.TextEncoding).BodyName);

				//before we move on, make sure this is safe
				if (isMsgHtml)
				{
					var results = HtmlSanitizer.Sanitize(msgRaw, null, null);
					if (results.HadUnsafeCode)
						msgRaw = results.Html;
				}

				msgRaw = isMsgHtml ?
							HtmlConverter.HtmlToEmbeddableHtml(msgRaw) :
							HttpUtility.HtmlEncode(msgRaw).Replace("\r\n", "\r").Replace("\n", "\r").Replace("\r", "<br />");

				msgRaw = "<div></div>" + msgRaw.Trim();

				POST_HEADER = "<div></div><span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><hr size=2 width=\"100%\" align=center>" +
								  "{1}</span><br />" +
								  "{2}<br />";

				POST_HEADER_FULL = "<div></div><span style='font-family: tahoma,arial,sans-serif; font-size: 10pt;'><hr size=2 width=\"100%\" align=center>" +
														  "<b>{8}</b>: {1}<br />" +
														  "<b>{9}</b>: {4}<br />" +
														  "<b>{10}</b>: {2}<br />" +
														  (hasCcField ? "<b>{11}</b>: {12}<br />" : "") +
														  "<b>{7}</b>: {3}</span><br />" +
														  "{5}<br />";
				replyMessageIndicator = "";
			}

			if (settings.HeaderDisplay.EqualsInvariant("full"))
			{
				sb.AppendFormat(POST_HEADER,
									 replyMessageIndicator,
									 HttpUtility.HtmlEncode(msg.header.Trim()).Replace("\r\n", "<br />" + replyMessageIndicator),
									 msgRaw,
									 GlobalStrings.OriginalMessage);
			}
			else
			{
				string d6 = "";
				if (hasCcField)
					d6 = String.Join(", ",
										  EmailParser.GetEmailAddressesFromString(msg.cc).Select(p => p.Format).ToArray());

				string d1 = String.Join(", ", EmailParser.GetEmailAddressesFromString(msg.to).Select(p => p.Format).ToArray());
				string d4 = String.Join(", ", EmailParser.GetEmailAddressesFromString(msg.from).Select(p => p.Format).ToArray());
				DateTime date = msg.internalDate.ToUniversalTime();
				var adjustedDate = date.Add(UserInformation.GetUserTimeZoneBias(date));
				sb.AppendFormat(POST_HEADER_FULL, replyMessageIndicator,
									 HttpUtility.HtmlEncode(d4),
									 HttpUtility.HtmlEncode(d1),
									 HttpUtility.HtmlEncode(msg.subject.Trim()),
									 HttpUtility.HtmlEncode(adjustedDate.ToString("f")),
									 msgRaw,
									 GlobalStrings.OriginalMessage,
									 GlobalStrings.Subject,
									 GlobalStrings.From,
									 GlobalStrings.Sent,
									 GlobalStrings.To,
									 GlobalStrings.CC,
									 HttpUtility.HtmlEncode(d6));
			}

			return sb.ToString();
		}
	}
}
