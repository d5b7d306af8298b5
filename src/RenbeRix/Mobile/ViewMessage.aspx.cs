/*
 * Shows one mail message on a mobile page and answers the AJAX web methods that act on it. On
 * load, SetupMessage reads the message ID, folder and optional owner from the query string and
 * fetches the message through RemoteWrapper. It writes the header, the attachment list, the
 * sanitized body and any calendar invitation or reply details into a literal as list markup with
 * data-role attributes. It also serializes a MessageInfo into a hidden field. The static web
 * methods deserialize that same MessageInfo shape from JSON strings, and most of them use
 * SharedOwnerEmail when it is set and ResourceOwnerEmail otherwise to pick the mailbox. Each web
 * method catches every exception and reports failure through a Result flag, usually with a
 * localized error text.
 */
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Messages;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using ZallaLio.Config;
using Alias = ZallaLio.RemoteInterface.DataClasses.AliasData;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.MIME;
using EvbeDex.Common.TNEF;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Web.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.Mobile.HelperClasses;

namespace RenbeRix.Mobile
{
    /// <summary>
    /// Page class with two sides. The instance side is driven by the query-string properties and
    /// SetupMessage. The static web methods keep no instance state and work only from the JSON
    /// strings passed to them.
    /// </summary>
    public class ViewMessage : MobilePage
    {
        /// <summary>
        /// Backing fields for the lazily read query-string properties. Null means the key has not
        /// been read yet. After the first read each field holds the value or an empty string, so
        /// each key is read at most once per request.
        /// </summary>
        private string _folderId;
        private string _folderName;
        private string _messageId;
        private string _ownerId;

        protected Label lblHeaderTitle;
        /// <summary>
        /// Set by SetupMessage to the URL-encoded folder. When a shared owner is given it is
        /// overwritten with the unencoded pair "folder,owner".
        /// </summary>
        protected HiddenField NavHistory;
        protected HiddenField MoveFolderVal;
        /// <summary>
        /// Receives the JSON-serialized MessageInfo, and only after the message has loaded and
        /// rendered without an uncaught error.
        /// </summary>
        protected HiddenField QueryParameters;
        protected HiddenField FolderParameters;
        protected ScriptManager ScriptManager1;
        /// <summary>
        /// Receives all markup built by SetupMessage, including the not-found item when loading
        /// fails.
        /// </summary>
        protected Literal ltrlMessageView;

        /// <summary>
        /// Raw messageId query value. SetupMessage parses it as uint, so non-numeric or negative
        /// text sends the page to its not-found branch.
        /// </summary>
        public string MessageId
        {
            get
            {
                if (_messageId == null)
                {
                    // A missing key becomes an empty string rather than null, so later calls skip
                    // the lookup.
                    _messageId = Request.QueryString["messageId"] ?? "";
                }

                return _messageId;
            }
        }

        /// <summary>
        /// Local part of a shared mailbox owner. SetupMessage appends "@" and the current user's
        /// domain, so "sales" becomes "sales@" followed by that domain.
        /// </summary>
        public string OwnerId
        {
            get
            {
                if (_ownerId == null)
                {
                    _ownerId = Request.QueryString["ownerId"] ?? "";
                }

                return _ownerId;
            }
        }

        public string FolderId
        {
            get
            {
                if (_folderId == null)
                {
                    _folderId = Request.QueryString["folderId"] ?? "";
                }

                return _folderId;
            }
        }

        /// <summary>
        /// Query value "name", URL-decoded once more after ASP.NET has already decoded the query
        /// string. It is used only for the header title and never to locate the message.
        /// </summary>
        public string FolderName
        {
            get
            {
                if (_folderName == null)
                {
                    _folderName = HttpUtility.UrlDecode(Request.QueryString["name"] ?? "");
                }

                return _folderName;
            }
        }

        /// <summary>
        /// Percent-escapes FolderId with Uri.EscapeDataString, so a backslash becomes %5C and a
        /// space becomes %20. Any exception yields an empty string instead.
        /// </summary>
        public string EncodedFolder
        {
            get
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                string decFolder = "";
                try
                {
                    decFolder = Uri.EscapeDataString(FolderId);
                }
                catch
                {
                }

                return decFolder;
            }
        }

        #region Event Handlers
        protected override void OnInit(EventArgs e)
        {
            // Page_Load is attached before base.OnInit so that it runs in the normal Load phase of
            // this request.
            Load += Page_Load;
            base.OnInit(e);
        }

        protected void Page_Load(Object sender, EventArgs e)
        {
            SetupMessage();
        }
        #endregion

        #region Implemented Page methods
        /// <summary>
        /// Reports whether the current user may act on the message's folder. The lookup uses the
        /// local part of the shared owner address, or of the resource owner when no share is given,
        /// together with the folder name. None or Availability access returns false, and every
        /// other access level returns true. A parse or lookup exception also returns false.
        /// </summary>
        [WebMethod()]
        public static GenericResult ValidatePermissions(string messageParameters, string action)
        {
            GenericResult retVal = new GenericResult { Action = action };
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                // The error text is set before parsing, so every path that ends in false carries
                // it, including a denied share and a parse failure.
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);

                MessageInfo info = (MessageInfo)ser.Deserialize(messageParameters, typeof(MessageInfo));
                
                ShareAccess access = ShareAccess.None;
                if (!info.SharedOwnerEmail.IsNullOrEmpty())
                {
                    // Split('@')[0] keeps the text before the first "@". An address without "@" is
                    // passed whole.
                    access = WebHelper.GetAccessToShareWS(Global.CurrentUser, info.SharedOwnerEmail.Split('@')[0], SharingItem.Folder, info.FolderName);
                }
                else
                {
                    access = WebHelper.GetAccessToShareWS(Global.CurrentUser, info.ResourceOwnerEmail.Split('@')[0], SharingItem.Folder, info.FolderName);
                }                
                if (access == ShareAccess.None || access == ShareAccess.Availability)
                {
                   retVal.Result = false;
                   return retVal;
                }                
               
                retVal.Result = true;
            }
            catch (Exception)
            {
                retVal.Result = false;
            }

            return retVal;
        }

        /// <summary>
        /// With SharedOwnerEmail set, deletes from the shared owner's mailbox only when that
        /// owner's folder share gives the current user at least Full access. Otherwise deletes from
        /// ResourceOwnerEmail with no share check. A refused delete returns false with the error
        /// text. An exception returns false without a message.
        /// </summary>
        [WebMethod()]
        public static GenericResult DeleteMessage(string deleteParameters)
        {
            GenericResult retVal = new GenericResult();
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                MessageInfo info = (MessageInfo)ser.Deserialize(deleteParameters, typeof(MessageInfo));
                string ownerId = "";
                bool bypassValidatePermission = true;
                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    ownerId = info.SharedOwnerEmail;
                    // The check compares ShareAccess values by order, so any level ordered below
                    // Full blocks the delete.
                    if (RemoteWrapper.GetShareUser(RemoteWrapper.GetUser(Global.CurrentUser, ownerId), SharingItem.Folder, info.FolderName, Global.CurrentUser.UserName, false).Access < ShareAccess.Full)
                    {
                        bypassValidatePermission = false;
                        retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                    }
                }
                else
                {
                    ownerId = info.ResourceOwnerEmail;
                }

                if (bypassValidatePermission)
                {
                    RemoteWrapper.DeleteMessage(Global.CurrentUser, ownerId, info.FolderName, info.MessageID, false);
                    retVal.Result = true;
                }
                else
                {
                    retVal.Result = false;
                    retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                }

                return retVal;
            }
            catch (Exception)
            {
                retVal.Result = false;
                return retVal;
            }
        }

        /// <summary>
        /// Moves the message out of the owner's folder, using the shared owner when set.
        /// ResourceOwnerEmail is passed together with the destination. An empty destination
        /// defaults to Inbox. Forward slashes become backslashes and trailing whitespace is
        /// trimmed, so "Work/Projects " becomes "Work\Projects".
        /// </summary>
        [WebMethod()]
        public static GenericResult MoveMessage(string moveParameters, string destFolder)
        {
            GenericResult retVal = new GenericResult();
            JavaScriptSerializer ser = new JavaScriptSerializer();
            try
            {
                MessageInfo info = (MessageInfo)ser.Deserialize(moveParameters, typeof(MessageInfo));

                string ownerId = info.SharedOwnerEmail.HasValue() ? info.SharedOwnerEmail : info.ResourceOwnerEmail;
                if (string.IsNullOrEmpty(destFolder))
                {
                    destFolder = "Inbox";
                }

                uint uid;
                RemoteWrapper.MoveMessage(Global.CurrentUser, ownerId, info.FolderName, info.ResourceOwnerEmail, destFolder.Replace('/', '\\').TrimEnd(), info.MessageID, out uid);
                retVal.Result = true;
                return retVal;
            }
            catch (Exception)
            {
                retVal.Result = false;
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return retVal;
            }
        }

        /// <summary>
        /// Refuses messages that belong to a shared owner. Otherwise it reports the message as
        /// spam. Unless the message already sits in the junk folder, it then copies the message to
        /// "Junk E-Mail" and deletes the original. The copy runs first, so a failed copy skips the
        /// delete, leaves the message where it was and returns false.
        /// </summary>
        [WebMethod()]
        public static GenericResult MarkSpam(string spamParameters)
        {
            GenericResult retVal = new GenericResult();
            try
            {
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);

                JavaScriptSerializer ser = new JavaScriptSerializer();
                MessageInfo info = (MessageInfo)ser.Deserialize(spamParameters, typeof(MessageInfo));
                
                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    retVal.Result = false;
                    retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                    return retVal;
                }

                RemoteWrapper.ReportSpam(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, info.MessageID);

                // A message already in the junk folder is only reported, not copied. The folder
                // name is compared with EqualsInvariant against "junk e-mail".
                if (!info.FolderName.EqualsInvariant("junk e-mail"))
                {
                    RemoteWrapper.CopyMessage(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, new uint[] { info.MessageID }, "Junk E-Mail", info.ResourceOwnerEmail);
                    RemoteWrapper.DeleteMessage(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, info.MessageID, true);
                }

                retVal.Result = true;
                return retVal;
            }
            catch
            {
                retVal.Result = false;
                return retVal;
            }
        }

        /// <summary>
        /// Counterpart of MarkSpam, also refused for shared owners. It reports not-spam first. Only
        /// a message in the junk folder is then copied to Inbox and removed from junk. A message in
        /// any other folder is still reported as not spam, but the call returns false.
        /// </summary>
        [WebMethod()]
        public static GenericResult UnmarkSpam(string spamParameters)
        {
            GenericResult retVal = new GenericResult();
            try
            {
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);

                JavaScriptSerializer ser = new JavaScriptSerializer();
                MessageInfo info = (MessageInfo)ser.Deserialize(spamParameters, typeof(MessageInfo));

                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    retVal.Result = false;
                    retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                    return retVal;
                }
                RemoteWrapper.ReportNotSpam(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, info.MessageID);

                if (info.FolderName.EqualsInvariant("junk e-mail"))
                {
                    RemoteWrapper.CopyMessage(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, new uint[] { info.MessageID }, "Inbox", info.ResourceOwnerEmail);
                    RemoteWrapper.DeleteMessage(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, info.MessageID, true);
                }
                else
                {
                    retVal.Result = false;
                    return retVal;
                }

                retVal.Result = true;
                return retVal;
            }
            catch
            {
                retVal.Result = false;
                return retVal;
            }
        }

        /// <summary>
        /// Reads the message's current flags, changes one of them according to flagToChange, and
        /// writes the whole set back. Flags that are not named keep their stored values. Message
        /// tells the caller which group changed: "messageflags" for seen or "markflags" for
        /// flagged. Any other flagToChange value stores the current flags unchanged and leaves
        /// Message unset.
        /// </summary>
        [WebMethod()]
        public static GenericResult SetMessageFlags(string flagPararmeters, string flagToChange)
        {
            GenericResult retVal = new GenericResult();
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                MessageInfo info = (MessageInfo)ser.Deserialize(flagPararmeters, typeof(MessageInfo));

                MessageData msg = null;
                // SharedOwnerEmail wins when present. Reading and storing therefore address the
                // same mailbox.
                string ownerId = info.SharedOwnerEmail.HasValue() ? info.SharedOwnerEmail : info.ResourceOwnerEmail;
                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    msg = RemoteWrapper.GetMessage(Global.CurrentUser, info.SharedOwnerEmail, info.FolderName, info.MessageID, false);
                }
                else
                {
                    msg = RemoteWrapper.GetMessage(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, info.MessageID, false);
                }

                // Each flag is converted by name. The field's text must match a
                // MessageFlagUpdateType member, such as True or False, or Enum.Parse throws and
                // the call returns false.
                var flagInfo = new FlagsInfo
                {
                    isAnswered = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isAnswered.ToString()),
                    isDeleted = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isDeleted.ToString()),
                    isDraft = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isDraft.ToString()),
                    isFlagged = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isFlagged.ToString()),
                    isForwarded = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isForwarded.ToString()),
                    isReceiptChecked = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isReceiptChecked.ToString()),
                    isReplied = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isReplied.ToString()),
                    isSeen = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isSeen.ToString()),
                };

                if (info.FolderName.EqualsInvariant("junk e-mail"))
                {
                    flagInfo.IsSpam = true;
                }
                
                // ToLowerInvariant lets "Read" and "READ" match the same case. A null flagToChange
                // throws and ends in the catch.
                switch (flagToChange.ToLowerInvariant())
                {
                    case "read":
                        retVal.Message = "messageflags";
                        flagInfo.isSeen = MessageFlagUpdateType.True;
                        break;
                    case "unread":
                        retVal.Message = "messageflags";
                        flagInfo.isSeen = MessageFlagUpdateType.False;
                        break;
                    case "followup":
                        retVal.Message = "markflags";
                        flagInfo.isFlagged = MessageFlagUpdateType.True;
                        break;
                    case "nofollowup":
                        retVal.Message = "markflags";
                        flagInfo.isFlagged = MessageFlagUpdateType.False;
                        break;
                    case "spam":
                        break;
                    case "notspam":
                        break;
                }

                RemoteWrapper.StoreMessageFlags(Global.CurrentUser, ownerId, info.FolderName, info.MessageID, new MessageFlagsUpdateData
                {
                    IsAnswered = flagInfo.isAnswered,
                    IsDeleted = flagInfo.isDeleted,
                    IsDraft = flagInfo.isDraft,
                    IsFlagged = flagInfo.isFlagged,
                    IsForwarded = flagInfo.isForwarded,
                    IsReceiptChecked = flagInfo.isReceiptChecked,
                    IsReplied = flagInfo.isReplied,
                    IsSeen = flagInfo.isSeen,
                });

                retVal.Result = true;
                return retVal;
            }
            catch
            {
                retVal.Result = false;
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return retVal;
            }
        }

        /// <summary>
        /// Returns the message's current flags without changing them and echoes flagType back in
        /// FlagType. IsSpam is true when the folder matches the junk folder name. On failure the
        /// struct has Result false and a composed "failed to obtain" text, and its flags keep their
        /// default values unless the reassignment had already completed.
        /// </summary>
        [WebMethod()]
        public static FlagsInfo GetUpdatedFlags(string flagPararmeters, string flagType)
        {
            FlagsInfo retVal = new FlagsInfo();
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                MessageInfo info = (MessageInfo)ser.Deserialize(flagPararmeters, typeof(MessageInfo));
                MessageData msg = null;
                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    msg = RemoteWrapper.GetMessage(Global.CurrentUser, info.SharedOwnerEmail, info.FolderName, info.MessageID, false);
                }
                else
                {
                    msg = RemoteWrapper.GetMessage(Global.CurrentUser, info.ResourceOwnerEmail, info.FolderName, info.MessageID, false);
                }
                retVal = new FlagsInfo
                {
                    FlagType = flagType,
                    isAnswered = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isAnswered.ToString()),
                    isDeleted = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isDeleted.ToString()),
                    isDraft = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isDraft.ToString()),
                    isFlagged = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isFlagged.ToString()),
                    isForwarded = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isForwarded.ToString()),
                    isReceiptChecked = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isReceiptChecked.ToString()),
                    isReplied = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isReplied.ToString()),
                    isSeen = (MessageFlagUpdateType)Enum.Parse(typeof(MessageFlagUpdateType), msg.isSeen.ToString()),
                };

                if (info.FolderName.EqualsInvariant("junk e-mail"))
                {
                    retVal.IsSpam = true;
                }
                
                retVal.Result = true;
                return retVal;
            }
            catch
            {
                retVal.Result = false;
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, (string.Format("{0} {1}.", string.Format(GlobalStrings.FailedToObtain, GlobalStrings.Message), GlobalStrings.Flags)));
                return retVal;
            }
        }

        /// <summary>
        /// Lists the folders of ResourceOwnerEmail's mailbox. SharedOwnerEmail plays no part here.
        /// </summary>
        [WebMethod]
        public static GetFoldersResult GetFolderList(string folderParameters)
        {
            GetFoldersResult retval = new GetFoldersResult();
            try
            {
                var  info = new JavaScriptSerializer().Deserialize<MessageInfo>(folderParameters);
                Folder[] folders = RemoteWrapper.ListFolders(Global.CurrentUser, info.ResourceOwnerEmail);
               
                retval.Folders = folders;
                retval.Result = true;
                return retval;
            }
            catch
            {
                retval.Result = false;
                retval.Message = string.Format("{0},{1}", GlobalStrings.Error, (string.Format("{0}.", string.Format(GlobalStrings.FailedToObtain, GlobalStrings.Folders))));
                return retval;
            }
        }

        /// <summary>
        /// Accepts the calendar invitation in the message. It parses the message's calendar part
        /// and sends an ACCEPTED reply to the organizer for each event in which the mailbox owner
        /// is an attendee with RSVP TRUE, either directly or through an alias. It then replaces the
        /// stored calendar entry keyed by the first event's UID and deletes the invitation. A
        /// failed send is swallowed. A failure to read settings, parse, store or delete makes the
        /// call return false.
        /// </summary>
        [WebMethod]
        public static GenericResult AcceptCalInvite(string messageParameters)
        {
            var retVal = new GenericResult();
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                MessageInfo info = (MessageInfo)ser.Deserialize(messageParameters, typeof(MessageInfo));

                string email = info.ResourceOwnerEmail;
                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    email = info.SharedOwnerEmail;
                }

                MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, email, info.FolderName, info.MessageID, false);

                // If no calendar part is found, dereferencing the result throws and the call
                // returns false.
                VCalendar response = VCalendar.Parse(msg.FindCalendarSubPart(msg.mainPart).GetDecodedString());
                // The calendar is loaded by the owner's local part within the current user's
                // domain, not by the full address.
                CalendarData calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, email.Split('@')[0], "");
                // Only the first event's UID keys the stored entry, even when the invitation holds
                // several events. Data is the parsed calendar serialized again. Accepted is the
                // current server time as text, which SetupMessage later shows in its accepted-on
                // status.
                CalendarEventData eventData = new CalendarEventData
                {
                    UID = response.EventList[0].UID,
                    Data = response.ToString(),
                    Accepted = DateTime.Now.ToString()
                };

                foreach (CalendarEvent evt in response.EventList)
                {
                    foreach (Attendee att in evt.AttendeeList)
                    {
                        string email2 = att.AddressStripped;
                        // Matches the attendee by exact address, or when the attendee address is
                        // an alias that forwards to the owner directly or through nested aliases.
                        if ((email2.EqualsInvariant(email)) || IsInAlias(email, email2))
                        {
                            // Only attendees asked to reply get a response; other matches send
                            // nothing. The value is upper-cased, so "true" counts too.
                            if (att.Rsvp.ToUpperInvariant() == "TRUE")
                            {
                                string replyToEmail = evt.OrganizedBy.AddressStripped;
                                var replyEvent = new VCalendar { Method = MethodTypes.REPLY };
                                // The reply copies the event's identifying and timing fields. It
                                // lists only the responding owner as an attendee, so the other
                                // attendees are not repeated.
                                var responseEvent = new CalendarEvent
                                {
                                    UID = evt.UID,
                                    OrganizedBy = evt.OrganizedBy,
                                    DateStart = evt.DateStart,
                                    DateEnd = evt.DateEnd,
                                    Location = evt.Location,
                                    Transparent = evt.Transparent,
                                    Sequence = evt.Sequence,
                                    TimeStamp = evt.TimeStamp,
                                    Summary = evt.Summary,
                                    Class = evt.Class
                                };
                                var respondingAttendee = new Attendee();
                                respondingAttendee.Address = "MAILTO:" + email;
                                respondingAttendee.ParticipationStatus = "ACCEPTED";
                                responseEvent.AttendeeList.Add(respondingAttendee);

                                replyEvent.EventList.Add(responseEvent);

                                UserMailSettingsData userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, email);
                                // An empty configured reply-to falls back to the owner address.
                                // For example, "   " trims to an empty string and becomes the
                                // owner's address.
                                string replyto = userSettings.ReplyToAddress.Trim();

                                if (replyto.Length == 0)
                                {
                                    replyto = email;
                                }

                                try
                                {
                                    string displayAs = userSettings.UserContactInfo.DisplayAs.Trim();
                                    string from = email;

                                    // With a display name, From takes the form "Name" <address>
                                    // with the name in quotes. Without one, the bare address is
                                    // used.
                                    if (displayAs.Length > 0)
                                    {
                                        from = "\"" + displayAs + "\" <" + from + ">";
                                    }

                                    // Sent as a single text/calendar part with method=REPLY in
                                    // Base64. The subject is header-encoded in the user's text
                                    // encoding so that non-ASCII summaries can be carried.
                                    var message = new MimeMessageCreator("text", "calendar; method=REPLY", userSettings.TextEncoding, MIMETransferEncoding.Base64) 
                                    {
                                        Data = replyEvent.ToString(),
                                        Date = TextHelper.GetRFC822Date(),
                                        From = from,
                                        Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(GlobalStrings.Accepted + " " + responseEvent.Summary, userSettings.TextEncoding, "Subject: ").text,
                                        To = replyToEmail
                                    };

                                    message.SetHeader("Reply-To", replyto);
                                    RemoteWrapper.SendMessage(Global.CurrentUser, email, new string[] { replyToEmail }, message.ToString(), true);
                                    // break leaves only the attendee loop, whether the send worked
                                    // or threw, so at most one reply goes out per event. The outer
                                    // loop still moves on to the next event.
                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                // Any entry with the same UID is removed before the new one is added, so the
                // calendar keeps one entry per UID.
                calendarData.Events.Remove(calendarData.FindEvent(eventData.UID));
                calendarData.Events.Add(eventData);

                // An empty owner is passed when the mailbox calendar path ends with that fixed
                // suffix; otherwise the calendar's UniqueID is passed.
                string owner = calendarData.MailboxCalendarPath.EndsWith("AE1279A3") ? "" : calendarData.UniqueID;
                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, email.Split('@')[0], owner, calendarData, "WebInterface-ViewMessages", false);
                // The invitation is deleted only after the calendar update returns. If the update
                // throws, the message stays and the call returns false.
                RemoteWrapper.DeleteMessage(Global.CurrentUser, email, info.FolderName, info.MessageID, false);
                
                retVal.Result = true;
                return retVal;
            }
            catch
            {
                retVal.Result = false;
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return retVal;
            }
        }

        /// <summary>
        /// Declines the invitation with the same matching and reply rules as AcceptCalInvite, using
        /// DECLINED as the participation status and the declined subject prefix. The calendar entry
        /// is replaced in memory before any reply is sent, and it is saved only after the loop.
        /// </summary>
        [WebMethod]
        public static GenericResult DeclineCalInvite(string messageParameters)
        {
            var retVal = new GenericResult();
            try
            {
                JavaScriptSerializer ser = new JavaScriptSerializer();
                MessageInfo info = (MessageInfo)ser.Deserialize(messageParameters, typeof(MessageInfo));
                
                string email = info.ResourceOwnerEmail;
                if (!string.IsNullOrEmpty(info.SharedOwnerEmail))
                {
                    email = info.SharedOwnerEmail;
                }

                MessageData msg = RemoteWrapper.GetMessage(Global.CurrentUser, email, info.FolderName, info.MessageID, false);

                VCalendar response = VCalendar.Parse(msg.FindCalendarSubPart(msg.mainPart).GetDecodedString());
                CalendarData calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, email.Split('@')[0], "");
                // The stored entry is a stub calendar holding only the UID. Accepted is the
                // current time prefixed with "!". SetupMessage reads that prefix as a decline and
                // strips it when it shows the date.
                CalendarEventData eventData = new CalendarEventData
                {
                    UID = response.EventList[0].UID,
                    Data = "BEGIN:VCALENDAR\r\nMETHOD:PUBLISH\r\nBEGIN:VEVENT\r\nUID:" + response.EventList[0].UID + "\r\nEND:VEVENT\r\nEND:VCALENDAR",
                    Accepted = "!" + DateTime.Now.ToString()
                };

                // Because the replacement is written by UpdateCalendarEvents after the loop, a
                // swallowed send failure does not stop the decline from being stored.
                calendarData.Events.Remove(calendarData.FindEvent(eventData.UID));
                calendarData.Events.Add(eventData);

                foreach (CalendarEvent evt in response.EventList)
                {
                    foreach (Attendee att in evt.AttendeeList)
                    {
                        string email2 = att.AddressStripped;
                        if ((email2.EqualsInvariant(email)) || IsInAlias(email, email2))
                        {
                            if (att.Rsvp.ToUpperInvariant() == "TRUE")
                            {
                                string replyToEmail = evt.OrganizedBy.AddressStripped;
                                var replyEvent = new VCalendar { Method = MethodTypes.REPLY };
                                var responseEvent = new CalendarEvent
                                {
                                    UID = evt.UID,
                                    OrganizedBy = evt.OrganizedBy,
                                    DateStart = evt.DateStart,
                                    DateEnd = evt.DateEnd,
                                    Location = evt.Location,
                                    Transparent = evt.Transparent,
                                    Sequence = evt.Sequence,
                                    TimeStamp = evt.TimeStamp,
                                    Summary = evt.Summary,
                                    Class = evt.Class
                                };
                                var respondingAttendee = new Attendee();
                                respondingAttendee.Address = "MAILTO:" + email;
                                respondingAttendee.ParticipationStatus = "DECLINED";
                                responseEvent.AttendeeList.Add(respondingAttendee);

                                replyEvent.EventList.Add(responseEvent);

                                UserMailSettingsData userSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, email);
                                string replyto = userSettings.ReplyToAddress.Trim();

                                if (replyto.Length == 0)
                                {
                                    replyto = email;
                                }

                                try
                                {
                                    string displayAs = userSettings.UserContactInfo.DisplayAs.Trim();
                                    string from = email;

                                    if (displayAs.Length > 0)
                                    {
                                        from = "\"" + displayAs + "\" <" + from + ">";
                                    }

                                    var message = new MimeMessageCreator("text", "calendar; method=REPLY", userSettings.TextEncoding, MIMETransferEncoding.Base64)
                                    {
                                        Data = replyEvent.ToString(),
                                        Date = TextHelper.GetRFC822Date(),
                                        From = from,
                                        Subject = EvbeDex.Common.Text.Encoder.EncodeHeaderString(GlobalStrings.Declined + " " + responseEvent.Summary, userSettings.TextEncoding, "Subject: ").text,
                                        To = replyToEmail
                                    };
                                    message.SetHeader("Reply-To", replyto);
                                    RemoteWrapper.SendMessage(Global.CurrentUser, email, new string[] { replyToEmail }, message.ToString(), true);
                                    break;
                                }
                                catch
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                string owner = calendarData.MailboxCalendarPath.EndsWith("AE1279A3") ? "" : calendarData.UniqueID;
                RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, email.Split('@')[0], owner, calendarData, "WebInterface-ViewMessage", false);
                RemoteWrapper.DeleteMessage(Global.CurrentUser, email, info.FolderName, info.MessageID, false);

                retVal.Result = true;
                return retVal;
            }
            catch
            {
                retVal.Result = false;
                retVal.Message = string.Format("{0},{1}", GlobalStrings.Error, GlobalStrings.FailedToCompleteOperation);
                return retVal;
            }
        }
        #endregion

        /// <summary>
        /// Builds the whole page body as one string and hands it to ltrlMessageView at the end. The
        /// steps run in order: parse the IDs, set the title, fetch the message, render the header
        /// list, the attachments, the sanitized body and the calendar details, then store
        /// MessageInfo in QueryParameters. The attachment and calendar blocks swallow their own
        /// errors. Any other exception appends a not-found item, and markup already appended stays
        /// in place.
        /// </summary>
        private void SetupMessage()
        {
            StringBuilder sb = new StringBuilder();
            // The list opened here is closed either after the header item or inside the not-found
            // branch.
            sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\">");
            try
            {
                uint id = 0;
                string folder = "";
                JavaScriptSerializer ser = new JavaScriptSerializer();

                if (MessageId.HasValue())
                {
                    // uint.Parse throws on text that is not an unsigned number, which ends in the
                    // not-found branch.
                    id = uint.Parse(MessageId);
                }

                if (FolderId.HasValue())
                {
                    // Plus signs become %2b before decoding because UrlDecode reads "+" as a
                    // space. "A+B" therefore decodes to "A+B" rather than "A B".
                    folder = HttpUtility.UrlDecode(FolderId.Replace("+", "%2b"));
                    NavHistory.Value = HttpUtility.UrlEncode(folder);
                }

                var builder = new StringBuilder(GlobalStrings.Message);
                try
                {
                    if (FolderName.HasValue())
                    {
                        builder.Append(" - " + HttpUtility.HtmlEncode(FolderName));
                    }
                }
                finally
                {
                    // Assigned in finally, so the title is set even when encoding the folder name
                    // throws. The exception still reaches the outer catch.
                    lblHeaderTitle.Text = builder.ToString();
                }

                string ownerEmail = "";
                MessageData message = null;
                MessageInfo info = new MessageInfo();
                // With an owner, the message is read from OwnerId at the current user's domain.
                // That address also becomes SharedOwnerEmail, which the web methods then use to
                // target the shared mailbox.
                if (OwnerId.HasValue())
                {
                    NavHistory.Value = folder + "," + OwnerId;
                    info.SharedOwnerEmail = OwnerId + "@" + Global.CurrentUser.Domain;
                    ownerEmail = OwnerId + "@" + Global.CurrentUser.Domain;
                    message = RemoteWrapper.GetMessage(Global.CurrentUser, ownerEmail, folder, id);
                }
                else
                {
                    // Without an owner, the signed-in user's own mailbox is used and
                    // SharedOwnerEmail stays null.
                    ownerEmail = Global.CurrentUser.EmailAddress;
                    message = RemoteWrapper.GetMessage(Global.CurrentUser, ownerEmail, folder, id);
                }

                info.MessageID = id;
                // Backslashes in the folder path are doubled, so a path with one separator gets
                // two characters there. EncodedFolderName keeps the single form. The doubled form
                // is what the attachment links and the serialized MessageInfo carry.
                info.FolderName = folder.Contains("\\") ? folder.ReplaceInvariant("\\", "\\\\") : folder;
                info.EncodedFolderName = folder;
                // Always the signed-in user, even when a shared mailbox is shown.
                info.ResourceOwnerEmail = Global.CurrentUser.EmailAddress;

                sb.AppendFormat("<li data-role=\"fieldcontain\" data-icon=\"false\">");
                // The bias is looked up for the message's own date and added to its UTC time. A
                // 14:00 UTC time with a bias of minus five hours shows 09:00.
                TimeSpan timeZoneBias = UserInformation.GetUserTimeZoneBias(message.internalDate);
                DateTime localTime = message.internalDate.ToUniversalTime().Add(timeZoneBias);

                // The aside shows only the short time. The line below repeats it after the
                // abbreviated day name.
                sb.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width-two ui-li-aside-size\"><b>{0}</b></p>", localTime.ToString(Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern));
                sb.AppendFormat("<h3 class=\"ui-li-inline-header ui-li-text-truncate-two\">{0}</h3>", (!string.IsNullOrEmpty(message.subject) ? HttpUtility.HtmlEncode(message.subject) : GlobalStrings.NoSubject));
                sb.AppendFormat("<p class=\"clear ui-li-left-align\">{0}</p>", localTime.ToString("ddd " + Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortTimePattern));

                // Addresses are parsed, joined with ", " and then HTML-encoded, and an empty
                // result shows "-". The To line tests the raw header instead, so a non-empty To
                // that yields no parsed address shows empty text.
                string fromTrimmed = string.Join(", ", ComposeHelper.ParseAndVerifyEmailAddresses(message.from));
                sb.AppendFormat("<p class=\"ui-li-left-align\">{0}: {1}</p>", GlobalStrings.From, (!string.IsNullOrEmpty(fromTrimmed) ? HttpUtility.HtmlEncode(fromTrimmed) : "-"));

                string toTrimmed = string.Join(", ", ComposeHelper.ParseAndVerifyEmailAddresses(message.to));
                sb.AppendFormat("<p class=\"ui-li-left-align\">{0}: {1}</p>", GlobalStrings.To, (!string.IsNullOrEmpty(message.to) ? HttpUtility.HtmlEncode(toTrimmed) : "-"));

                // The CC line is written only when the raw header is non-empty.
                if (!string.IsNullOrEmpty(message.cc))
                {
                    string ccTrimmed = string.Join(", ", ComposeHelper.ParseAndVerifyEmailAddresses(message.cc));
                    sb.AppendFormat("<p class=\"ui-li-left-align\">{0}: {1}</p>", GlobalStrings.CC, HttpUtility.HtmlEncode(ccTrimmed));
                }

                sb.AppendFormat("</li>");
                sb.AppendFormat("</ul>");

                int attachmentCount = 0;
                int size = 0;
                List<string> files = new List<string>();
                try
                {
                    // Attachments are gathered from the whole part tree. A failure while gathering
                    // or rendering drops the rest of that section silently, and the body still
                    // renders.
                    CheckForAttachments(message.mainPart, message, info.FolderName, ref files, ref attachmentCount, ref size);
                    if (attachmentCount > 0)
                    {
                        sb.AppendFormat("<div id=\"attachContent\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" class=\"ui-collapsible-width-full\">");
                            sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Attachments);
                            sb.AppendFormat("<ul data-role=\"listview\" data-inset=\"false\" data-shadow=\"false\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");
                                foreach (string file in files)
                                {
                                    // Each entry is "name:size:partID", with ":ISWINMAILDAT" added
                                    // for attachments unpacked from winmail.dat. A fourth field
                                    // only switches on the winmaildat link parameter.
                                    var attachmentInfo = file.Split(':');
                                    // The user parameter is the owner address with "@" and the
                                    // current domain removed. mapped is written as the bool text
                                    // "False".
                                    sb.AppendFormat("<a href=\"{0}Mobile/MobileAttachment.aspx?folder={1}&uid={2}&partid={3}&filename={4}&user={5}&mapped={6}{7}\"" +
                                                    "style=\"padding-bottom:1px;\" data-icon=\"false\">",
                                                    WebPath.VirtualAppPath, HttpUtility.UrlEncode(info.FolderName), info.MessageID, HttpUtility.HtmlAttributeEncode(attachmentInfo[2]),
                                                    HttpUtility.UrlEncode(attachmentInfo[0]), HttpUtility.UrlEncode(info.ResourceOwnerEmail.ReplaceInvariant("@" + Global.CurrentUser.Domain, "")), false,
                                                    attachmentInfo.Length > 3 ? "&winmaildat=true" : "");

                                    sb.AppendFormat("<li id=\"attachmentItem\" data-role=\"fieldcontain\" data-inline=\"false\" data-icon=\"attachment\" class=\"ui-li-height\" value=\"{0}\">", HttpUtility.HtmlAttributeEncode(attachmentInfo[0]));
                                        // The size shown is the integer quotient computed in
                                        // CheckForAttachments, followed by a KB label.
                                        sb.AppendFormat("<p class=\"ui-li-aside ui-li-aside-width\">{0} KB</p>", HttpUtility.HtmlEncode(attachmentInfo[1]));
                                        // The visible name goes through FindAndDecodeWords, while
                                        // the link and the value attribute carry the raw name.
                                        sb.AppendFormat("<p class=\"ui-li-inline-header ui-li-text-truncate\">{0}</p>", HttpUtility.HtmlEncode(attachmentInfo[0].FindAndDecodeWords()));
                                        sb.AppendFormat("<p class=\"clear\"></p>");
                                    sb.AppendFormat("</a>");
                                    sb.AppendFormat("</li>");                                  
                                }
                            sb.AppendFormat("</ul>");
                       sb.AppendFormat("</div>");
                    }
                }
                catch
                {
                    // Ignore if attachment fails.
                }

                // The message section is rendered expanded (data-collapsed false), unlike the
                // attachment section.
                sb.AppendFormat("<div id=\"messageContent\" data-theme=\"b\" data-icon=\"arrow-d\" data-iconpos=\"right\" data-content-theme=\"d\"data-role=\"collapsible\" data-mini=\"true\" data-collapsed=\"false\" class=\"ui-collapsible-next-width-full\">");
                    sb.AppendFormat("<h3>{0}</h3>", GlobalStrings.Message);
                    sb.AppendFormat("<ul data-role=\"listview\" data-theme=\"d\" class=\"ui-collapsed-ul-content\">");
                        StringBuilder msgInfo = new StringBuilder();
                        bool isHTML;
                        // isHTML tells whether the body was already HTML. Plain text is converted
                        // to HTML first so that both kinds pass through the same sanitizer.
                        string temp = message.GetHTML(out isHTML, "utf-8");
                        if (!isHTML)
                            temp = EvbeDex.ZallaLio.MailStore.HtmlConverter.PlainTextToHtml(temp);
                        // The sanitized HTML replaces the body only when unsafe code was found.
                        // Otherwise the original body is kept as it was.
                        HtmlSanitizerResults santize = HtmlSanitizer.Sanitize(temp, null, null);
                        if (santize.HadUnsafeCode)
                        {
                            temp = santize.Html;
                        }
                        msgInfo.Append(temp);

                        // Check for Calendar Stuff Here
                        try
                        {
                            // Calendar details are appended after the body. Any failure here
                            // leaves whatever was already appended and skips the rest.
                            MessagePartData calPart = message.FindCalendarSubPart(message.mainPart);
                            if (calPart != null)
                            {
                                VCalendar calData = VCalendar.Parse(calPart.GetDecodedString());
                                // Only the first event drives the details shown. An empty
                                // EventList throws and the calendar section is skipped.
                                CalendarEvent calInfo = calData.EventList[0];
                                if (calInfo != null)
                                {
                                    bool isCalResponse = false;
                                    // A REPLY calendar is a response to an invitation. It shows
                                    // the reply line, subject, each attendee's participation
                                    // status, time, location, reminder and description, and never
                                    // offers buttons.
                                    if (calData.Method == MethodTypes.REPLY)
                                    {
                                        isCalResponse = true;

                                        string eventReply = string.Format(GlobalStrings.EventReply, HttpUtility.HtmlEncode(message.from));
                                        // When the localized reply text formats to empty, the
                                        // invited-to-event line is shown instead.
                                        if (!eventReply.IsNullOrEmpty())
                                        {
                                            msgInfo.AppendFormat("<h3 class=\"ui-li-inline-header\">{0}</h3>", eventReply);
                                        }
                                        else
                                        {
                                            string eventReceived = string.Format(GlobalStrings.InvitedToEvent, HttpUtility.HtmlEncode(message.from));
                                            msgInfo.AppendFormat("<h3 class=\"ui-li-inline-header\">{0}</h3>", eventReceived);
                                        }

                                        if (!string.IsNullOrEmpty(calInfo.Summary))
                                        {
                                            msgInfo.AppendFormat("<p class=\"clear ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Subject, HttpUtility.HtmlEncode(calInfo.Summary));
                                        }

                                        string attendees = "";
                                        foreach (Attendee att in calInfo.AttendeeList)
                                        {
                                            string email = att.AddressStripped;
                                            // Accepted and declined attendees get a status line,
                                            // and any other status shows only the address. Lines
                                            // are joined with CRLF, HTML-encoded, and then each
                                            // CRLF becomes <br>.
                                            if (att.ParticipationStatus.EqualsInvariant("accepted"))
                                            {
                                                attendees += string.Format(GlobalStrings.HasAccepted + "\r\n", email);
                                            }
                                            else if (att.ParticipationStatus.EqualsInvariant("declined"))
                                            {
                                                attendees += string.Format(GlobalStrings.HasDeclined + "\r\n", email);
                                            }
                                            else
                                            {
                                                attendees += email + "\r\n";
                                            }
                                        }

                                        if (!string.IsNullOrEmpty(attendees))
                                        {
                                            msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Attendees, HttpUtility.HtmlEncode(attendees).Replace("\r\n", "<br>"));
                                        }

                                        // Start and end are shifted by the user's bias for their
                                        // own dates. The event counts as all-day when either the
                                        // shifted or the raw times run from midnight to midnight
                                        // on different days, or when any event carries the
                                        // Microsoft CDO all-day marker.
                                        DateTime startTimeAdj = calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date));
                                        DateTime endTimeAdj = calData.Adjust(calInfo.DateEnd, UserInformation.GetUserTimeZoneBias(calInfo.DateEnd.Date));
                                        bool isAllDayEvent = IsAllDayEvent(startTimeAdj, endTimeAdj) || IsAllDayEvent(calInfo.DateStart.Date, calInfo.DateEnd.Date);
                                        foreach (CalendarEvent eventInfo in calData.EventList)
                                        {
                                            if (eventInfo.XMicrosoftCdoAllDayEvent)
                                            {
                                                isAllDayEvent = true;
                                            }
                                        }

                                        string datetime = "";
                                        // Timed events show the long date. For en-US it is
                                        // followed by the recurrence rule described from the
                                        // shifted start, and for other cultures by the long start
                                        // time.
                                        if (!isAllDayEvent)
                                        {
                                            datetime = calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)).ToLongDateString();
                                            if (CultureInfo.CurrentUICulture.Name == "en-US")
                                            {
                                                datetime += "<br />" + calInfo.RRule.Describe(calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)));
                                            }
                                            else
                                            {
                                                datetime += "<br />" + calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)).ToLongTimeString();
                                            }
                                        }
                                        else
                                        {
                                            // All-day events use the fixed "dddd, MMMM dd, yyyy"
                                            // pattern, formatted in the current culture, and end
                                            // with the all-day label.
                                            datetime = string.Format("{0}", calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(
                                                calInfo.DateStart.Date)).ToString("dddd, MMMM dd, yyyy"));
                                            if (CultureInfo.CurrentUICulture.Name == "en-US")
                                            {
                                                if (!isAllDayEvent)
                                                {
                                                    datetime += "<br />" + calInfo.RRule.Describe(calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)));
                                                }
                                            }
                                            else
                                            {
                                                datetime += "<br />" + calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)).ToString("dddd, MMMM dd, yyyy");
                                            }
                                            
                                            datetime += string.Format(" {0}", GlobalStrings.AllDay);
                                        }

                                        if (!string.IsNullOrEmpty(datetime))
                                        {
                                            msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.When, datetime);
                                        }

                                        if (!string.IsNullOrEmpty(calInfo.Location))
                                        {
                                            msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.EventInput_Location, HttpUtility.HtmlEncode(calInfo.Location));
                                        }

                                        // Only the first alarm is shown, with its offset made
                                        // positive. More than 60 minutes is shown in hours,
                                        // keeping fractions, so minus 90 minutes shows as 1.5
                                        // hours. Exactly 60 stays 60 minutes.
                                        if (calInfo.AlarmList != null && calInfo.AlarmList.Count > 0)
                                        {
                                            // Alarm is negative
                                            double relativeMinutes = Math.Abs(calInfo.AlarmList[0].Trigger.Relative.TotalMinutes);
                                            string remindString = relativeMinutes > 60 ? string.Format(GlobalStrings.HoursFormatString, relativeMinutes / 60) : string.Format(GlobalStrings.MinutesFormatString, relativeMinutes);

                                            msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Reminder, HttpUtility.HtmlEncode(remindString));
                                        }

                                        if (!string.IsNullOrEmpty(calInfo.Description))
                                        {
                                            msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Description, HttpUtility.HtmlEncode(calInfo.Description).Replace("\r\n", "<br>"));
                                        }
                                    }

                                    // For an invitation, as opposed to a reply, the owner's
                                    // calendar is searched by the event UID. If nothing is stored
                                    // under that UID, no calendar details or buttons are added.
                                    if (!isCalResponse)
                                    {
                                        CalendarData inBoxCalendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, ownerEmail.Split('@')[0], "");
                                        CalendarEventData eventData = inBoxCalendarData.FindEvent(calInfo.UID);

                                        if (eventData != null)
                                        {
                                            // Figure out what we can accept here
                                            bool isMyEvent = calInfo.OrganizedBy.AddressStripped.EqualsInvariant(ownerEmail);
                                            // Accepted holds a time as text. A leading "!" marks a
                                            // decline written by DeclineCalInvite, and a UID
                                            // listed in DeclinedEvents also counts as declined.
                                            bool EventHasBeenAccepted = eventData.Accepted.HasValue() && !eventData.Accepted.StartsWith("!");
                                            bool EventHasBeenDeclined = inBoxCalendarData.DeclinedEvents.ContainsKey(calInfo.UID) || (eventData.Accepted.HasValue() && eventData.Accepted.StartsWith("!"));
                                            bool AcceptButtonVisible = false;
                                            bool DeclineButtonVisible = false;
                                            if (!isMyEvent)
                                            {
                                                AcceptButtonVisible = true;
                                                DeclineButtonVisible = true;
                                            }
                                            string eventStatus = "";
                                            // Rules, comparing the stored Sequence with the
                                            // invitation's. Declined and equal offers Accept only.
                                            // Declined and stored lower offers both buttons.
                                            // Declined and stored higher offers neither. Not
                                            // declined and equal shows accepted-on; stored lower
                                            // shows the older-version status; otherwise the
                                            // newer-version status, all three without buttons.
                                            // With no stored decision and another organizer, both
                                            // buttons stay.
                                            if ((EventHasBeenAccepted || EventHasBeenDeclined) || isMyEvent)
                                            {
                                                CalendarEvent existingEvent = VCalendar.Parse(eventData.Data).EventList[0];
                                                if (isMyEvent)
                                                {
                                                    AcceptButtonVisible = false;
                                                    DeclineButtonVisible = false;
                                                }
                                                if (EventHasBeenDeclined)
                                                {
                                                    if (existingEvent.Sequence == calInfo.Sequence)
                                                    {
                                                        AcceptButtonVisible = true;
                                                        DeclineButtonVisible = false;
                                                        // Substring(1) drops the "!" marker so that only the
                                                        // time text is shown.
                                                        eventStatus = string.Format(GlobalStrings.DeclinedOn, eventData.Accepted.Substring(1));
                                                    }
                                                    else if (existingEvent.Sequence < calInfo.Sequence)
                                                    {
                                                        AcceptButtonVisible = true;
                                                        DeclineButtonVisible = true;
                                                        eventStatus = string.Format(GlobalStrings.DeclinedOn, eventData.Accepted.Substring(1));
                                                    }
                                                    else
                                                    {
                                                        AcceptButtonVisible = false;
                                                        DeclineButtonVisible = false;
                                                        eventStatus = string.Format(GlobalStrings.DeclinedOn, eventData.Accepted.Substring(1));
                                                    }
                                                }
                                                else if (existingEvent != null && existingEvent.Sequence == calInfo.Sequence)
                                                {
                                                    AcceptButtonVisible = false;
                                                    DeclineButtonVisible = false;
                                                    eventStatus = string.Format(GlobalStrings.AcceptedOn, eventData.Accepted);
                                                }
                                                else if (existingEvent != null && existingEvent.Sequence < calInfo.Sequence)
                                                {
                                                    AcceptButtonVisible = false;
                                                    DeclineButtonVisible = false;
                                                    eventStatus = GlobalStrings.AnOlderVersionWasFound;
                                                }
                                                else
                                                {
                                                    AcceptButtonVisible = false;
                                                    DeclineButtonVisible = false;
                                                    eventStatus = GlobalStrings.ANewerVersionWasFound;
                                                }
                                            }

                                            // Without a status, the invited-to-event line naming
                                            // the sender is shown.
                                            if (!eventStatus.IsNullOrEmpty())
                                            {
                                                msgInfo.AppendFormat("<h3 class=\"ui-li-inline-header\">{0}</h3>", eventStatus);
                                            }
                                            else
                                            {
                                                string eventReceived = string.Format(GlobalStrings.InvitedToEvent, HttpUtility.HtmlEncode(message.from));
                                                msgInfo.AppendFormat("<h3 class=\"ui-li-inline-header\">{0}</h3>", eventReceived);
                                            }

                                            if (!string.IsNullOrEmpty(calInfo.Summary))
                                            {
                                                msgInfo.AppendFormat("<p class=\"clear ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Subject, HttpUtility.HtmlEncode(calInfo.Summary));
                                            }

                                            string attendees = "";
                                            foreach (Attendee att in calInfo.AttendeeList)
                                            {
                                                string email = att.AddressStripped;
                                                // Invitation attendees appear as "Name" <address>,
                                                // with the name in quotes, when a common name
                                                // exists, and as the bare address otherwise.
                                                // Participation status is not shown here.
                                                if (att.CommonName != null && att.CommonName != "")
                                                {
                                                    attendees = attendees + "\"" + att.CommonName + "\" <" + email + ">" + "\r\n";
                                                }
                                                else
                                                {
                                                    attendees += string.Format("{0}\r\n", email);
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(attendees))
                                            {
                                                msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Attendees, HttpUtility.HtmlEncode(attendees).Replace("\r\n", "<br>"));
                                            }

                                            DateTime startTimeAdj = calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date));
                                            DateTime endTimeAdj = calData.Adjust(calInfo.DateEnd, UserInformation.GetUserTimeZoneBias(calInfo.DateEnd.Date));
                                            bool isAllDayEvent = IsAllDayEvent(startTimeAdj, endTimeAdj) || IsAllDayEvent(calInfo.DateStart.Date, calInfo.DateEnd.Date);
                                            foreach (CalendarEvent eventInfo in calData.EventList)
                                            {
                                                if (eventInfo.XMicrosoftCdoAllDayEvent)
                                                {
                                                    isAllDayEvent = true;
                                                }
                                            }

                                            string datetime = "";
                                            if (!isAllDayEvent)
                                            {
                                                datetime = calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)).ToLongDateString();
                                                if (CultureInfo.CurrentUICulture.Name == "en-US")
                                                {
                                                    datetime += "<br />" + calInfo.RRule.Describe(calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)));
                                                }
                                                else
                                                {
                                                    datetime += "<br />" + calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)).ToLongTimeString();
                                                }
                                            }
                                            else
                                            {
                                                datetime = string.Format("{0}", calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(
                                                    calInfo.DateStart.Date)).ToString("dddd, MMMM dd, yyyy"));
                                                if (CultureInfo.CurrentUICulture.Name == "en-US")
                                                {
                                                    if (!isAllDayEvent)
                                                    {
                                                        datetime += "<br />" + calInfo.RRule.Describe(calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)));
                                                    }
                                                }
                                                else
                                                {
                                                    datetime += "<br />" + calData.Adjust(calInfo.DateStart, UserInformation.GetUserTimeZoneBias(calInfo.DateStart.Date)).ToString("dddd, MMMM dd, yyyy");
                                                }
                                                datetime += string.Format(" {0}", GlobalStrings.AllDay);
                                            }

                                            if (!string.IsNullOrEmpty(datetime))
                                            {
                                                msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.When, datetime);
                                            }

                                            if (!string.IsNullOrEmpty(calInfo.Location))
                                            {
                                                msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.EventInput_Location, HttpUtility.HtmlEncode(calInfo.Location));
                                            }

                                            if (calInfo.AlarmList != null && calInfo.AlarmList.Count > 0)
                                            {
                                                // Alarm is negative
                                                double relativeMinutes = Math.Abs(calInfo.AlarmList[0].Trigger.Relative.TotalMinutes);
                                                string remindString = relativeMinutes > 60 ? string.Format(GlobalStrings.HoursFormatString, relativeMinutes / 60) : string.Format(GlobalStrings.MinutesFormatString, relativeMinutes);

                                                msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Reminder, HttpUtility.HtmlEncode(remindString));
                                            }

                                            if (!string.IsNullOrEmpty(calInfo.Description))
                                            {
                                                msgInfo.AppendFormat("<p class=\"ui-li-left-align\"><b>{0}:</b> {1}</p>", GlobalStrings.Description, HttpUtility.HtmlEncode(calInfo.Description).Replace("\r\n", "<br>"));
                                            }
                                            // The buttons carry the fixed ids CalEventDecline and
                                            // CalEventAccept and an href of "#". The markup itself
                                            // sends no request.
                                            msgInfo.AppendFormat("<div data-role=\"content\" class=\"content-adjust-\" style=\"padding-bottom:0;\">");
                                                if (DeclineButtonVisible)
                                                {
                                                    msgInfo.AppendFormat("<a id=\"CalEventDecline\" href=\"#\" data-role=\"button\" class=\"button-width-adjust\" data-inline=\"true\" data-icon=\"delete\" data-iconpos=\"left\" data-theme=\"c\">{0}</a>", GlobalStrings.Decline);
                                                }
                                                if (AcceptButtonVisible)
                                                {
                                                    msgInfo.AppendFormat("<a id=\"CalEventAccept\" href=\"#\" style=\"float:right;\" class=\"button-width-adjust\" data-role=\"button\" data-inline=\"true\" data-icon=\"check\" data-iconpos=\"right\" data-theme=\"b\">{0}</a>", GlobalStrings.Accept);
                                                }
                                            msgInfo.AppendFormat("<div>");
                                        }
                                    }
                                }
                            }
                        }

                        catch
                        {
                            // Ignore if calendar fails use default behavior
                        }

                        // Carriage returns are dropped and each remaining newline in the assembled
                        // body and calendar markup becomes <br/>, so CRLF and a bare LF both give
                        // one break.
                        msgInfo = msgInfo.Replace("\r", "").Replace("\n", "<br/>");
                        sb.AppendFormat("<li><div class=\"message\">{0}</div></li>", msgInfo);
                    sb.AppendFormat("</ul>");
                sb.AppendFormat("</div>");

                // Written last, so a failed load leaves QueryParameters unset.
                QueryParameters.Value = ser.Serialize(info);
            }
            catch
            {
                // Closes the list opened at the start. Anything appended before the failure stays
                // in the output.
                sb.AppendFormat("<li data-inset=\"true\" data-role=\"fieldcontain\">");
                sb.AppendFormat("<span>{0}</span>", GlobalStrings.ErrorMessageNotFound);
                sb.AppendFormat("</li>");
                sb.AppendFormat("</ul>");
            }

            ltrlMessageView.Text = sb.ToString();
        }

        /// <summary>
        /// Walks the MIME part tree depth first and collects only leaf parts whose disposition
        /// starts with attachment or inline, skipping inline text parts. Each hit adds an entry to
        /// files, adds its size quotient to size and increments attachmentCount. A winmail.dat part
        /// is unpacked as TNEF instead. It adds one entry per valid embedded attachment, marked
        /// ISWINMAILDAT and carrying the winmail.dat part ID, and the winmail.dat itself is not
        /// listed.
        /// </summary>
        private void CheckForAttachments(MessagePartData part, MessageData msg, string currentFolder, ref List<string> files, ref int attachmentCount, ref int size)
        {
            if (part.MessageParts.Count > 0)
            {
                foreach (MessagePartData subPart in part.MessageParts)
                {
                    this.CheckForAttachments(subPart, msg, currentFolder, ref files, ref attachmentCount, ref size);
                }
            }
            else
            {
                // Only leaves are tested, so a multipart container is never listed, whatever its
                // disposition.
                if ((part.disposition.StartsWithInvariant("attachment")) || (part.disposition.StartsWithInvariant("inline")))
                {
                    if ((part.type.EqualsInvariant("text")) && (part.disposition.StartsWithInvariant("inline")))
                    {
                        // Do not add these.
                        return;
                    }
                    if (part.fileName.EqualsInvariant("winmail.dat"))
                    {
                        // The part is read from the signed-in user's own mailbox address, by the
                        // message uid and part ID.
                        var data = RemoteWrapper.GetMessagePart(Global.CurrentUser, Global.CurrentUser.EmailAddress, currentFolder, msg.uid, part.partID).GetBytes();
                        TnefFile dat = TnefFile.ParseFromWinmailData(data);
                        foreach (TnefAttachment attachment in dat.Attachments)
                        {
                            if (attachment.IsValid)
                            {
                                // Sizes use integer division by 1401. 5000 gives 3, and anything
                                // under 1401 gives 0.
                                size += (attachment.Data.Length / 1401);
                                attachmentCount++;
                                files.Add(
                                    $"{attachment.FileName}:{attachment.Data.Length / 1401}:{part.partID}:ISWINMAILDAT");
                            }
                        }

                        return;
                    }

                    files.Add($"{part.fileName}:{part.size / 1401}:{part.partID}");
                    size += part.size / 1401;
                    attachmentCount++;
                }
            }
        }

        /// <summary>
        /// Returns true when email is a target of the alias named by the local part of targetAlias
        /// in the current domain, either directly or through targets that are themselves aliases.
        /// checkedNames records each visited alias in lower case so that cycles end. For example,
        /// if team forwards to ops and ops forwards to team and to email, the walk visits team,
        /// then ops, and finds email. A second visit to team would return false at once. A name
        /// that is not an alias returns false.
        /// </summary>
        private static bool IsInAlias(string email, string targetAlias, List<string> checkedNames = null)
        {
            if (checkedNames == null)
            {
                checkedNames = new List<string>();
            }

            Alias forwardAlias = RemoteWrapper.GetAlias(Global.CurrentUser, Global.CurrentUser.Domain, targetAlias.Split('@')[0]);
            if (forwardAlias != null && !checkedNames.Contains(targetAlias.ToLower()))
            {
                checkedNames.Add(targetAlias.ToLower());
                foreach (string target in forwardAlias.AliasTargetList)
                {
                    if (email.EqualsInvariant(target))
                    {
                        return true;
                    }
                    else
                    {
                        if (IsInAlias(email, target, checkedNames))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// True only when both times are exactly midnight and the dates differ, as in midnight to
        /// the next midnight. A span from midnight to 23:59, or a zero-length event at midnight, is
        /// not all-day.
        /// </summary>
        private static bool IsAllDayEvent(DateTime start, DateTime end)
        {
            TimeSpan startEndOfDay = new TimeSpan(0, 0, 0);
            if ((start.Date != end.Date) && ((start.TimeOfDay == startEndOfDay) && (end.TimeOfDay == startEndOfDay)))
            {
                return true;
            }
            return false;
        }

        private string StripAngleBrackets(string s)
        {
            s = s.Trim();
            if ((s.StartsWith("<")) && (s.EndsWith(">")) && (s.Length > 2))
            {
                s = s.Substring(1, s.Length - 2);
            }
            return s;
        }

        /// <summary>
        /// JSON shape passed between the page and the web methods. As filled by SetupMessage,
        /// SharedOwnerEmail is set only for a shared mailbox, ResourceOwnerEmail is the signed-in
        /// user, and FolderName is the backslash-doubled path.
        /// </summary>
        public class MessageInfo : InfoBase
        {
            public string SharedOwnerEmail;
            public string ResourceOwnerEmail;
            public uint MessageID;
            public string FolderName;
            public string EncodedFolderName;
            public FlagsInfo Flags;
        }

        /// <summary>
        /// Flag result returned to the caller. Each flag uses MessageFlagUpdateType, IsSpam
        /// reflects the junk folder, FlagType echoes the request, and Result and Message report
        /// success or failure.
        /// </summary>
        public struct FlagsInfo
        {
            public string Message;
            public MessageFlagUpdateType isAnswered;
            public MessageFlagUpdateType isDeleted;
            public MessageFlagUpdateType isDraft;
            public MessageFlagUpdateType isFlagged;
            public MessageFlagUpdateType isForwarded;
            public MessageFlagUpdateType isReceiptChecked;
            public MessageFlagUpdateType isReplied;
            public MessageFlagUpdateType isSeen;
            public string FlagType;
            public bool IsSpam;
            public bool Result;
        }

        /// <summary>
        /// Folder list result. Folders is filled only when Result is true.
        /// </summary>
        public struct GetFoldersResult
        {
            public Folder[] Folders;
            public string Message;
            public bool Result;
        }
    }
}
