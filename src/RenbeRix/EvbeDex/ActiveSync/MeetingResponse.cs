/*
 * Handles the MeetingResponse command. FromXml reads the request id, collection id and user
 * response, Execute acts on the invitation message they name, and ToXml writes the result.
 * Accepting or tentatively accepting stores the invitation's event in the user's calendar with the
 * user's RSVP cleared, and registers a new calendar id in the device's mapped calendar items.
 * Declining removes the event and records it as declined. After either path, if nothing has
 * thrown, the invitation message is deleted; any failure turns the result into a server error with
 * no calendar id.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using EvbeDex.Standards.Calendaring;
using ZallaLio.Config.Messages;
using ZallaLio.Config.Calendaring;
using RenbeRix.HelperClasses;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Handles the MeetingResponse command.
    /// </summary>
    public class MeetingResponse : CommandBase
    {
        /// <summary>
        /// Execute reads this without checking it, so FromXml must have found a Request element.
        /// </summary>
        public MeetingResponseRequest Request;
        /// <summary>
        /// Created by Execute and read by ToXml, so ToXml must run after Execute.
        /// </summary>
        public MeetingResponseResult Result;

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public override void Execute()
        {
            // Result and its RequestId are set before the try, so even a failed response echoes
            // the request id.
            Result = new MeetingResponseResult();
            Result.RequestId = Request.RequestId;
            try
            {
                // The collection id must name a known device folder; reading Path on an unknown
                // one throws into the catch.
                string folder = CommonOperations.GetFolder(Request.CollectionId, Handler.Device.Folders).Path.Trim('\\');
                // The request id is used as the invitation's message UID and must parse as an
                // unsigned integer.
                uint uid = uint.Parse(Request.RequestId);
                // OutOfOffice is only an initial value. Accepted replaces it with Busy, and
                // Tentative passes the first check unchanged and is then set to Tentative by the
                // second.
                BusyStatus busy = BusyStatus.OutOfOffice;

                switch (Request.UserResponse)
                {
                    case UserResponse.Accepted:
                    case UserResponse.Tentative:
                        if (Request.UserResponse == UserResponse.Accepted)
                            busy = BusyStatus.Busy;
                        if (busy == BusyStatus.OutOfOffice)
                            busy = BusyStatus.Tentative;
                        CalendarEventData eventData = AcceptCal(folder, uid, busy);
                        // The new calendar id is a fresh GUID written as 32 hex digits without
                        // hyphens. It is returned to the client as CalendarId.
                        string calId = System.Guid.NewGuid().ToString("n");
                        // The event is mapped in the calendar's list, which exists once the device has synced the calendar.
                        ActiveSyncFolder calendar = CommonOperations.GetFolder(FolderType.UserCreatedMailCalendar, Handler.Device.Folders);
                        List<SyncMetaItem> calendarItems;
                        // Nothing is registered when there is no calendar folder or no mapped list
                        // for it, and the response still succeeds. The entry's last update is set
                        // 5 seconds before the stored event's LastModifiedUTC, in ticks.
                        if (calendar != null && Handler.Device.MappedSyncItems.TryGetValue(calendar.ServerId, out calendarItems))
                            calendarItems.Add(new SyncMetaItem
                            {
                                collectionId = calendar.ServerId,
                                itemGuid = eventData.UID,
                                lastUpdateUtc = eventData.LastModifiedUTC.AddSeconds(-5).Ticks,
                                serverId = calId,
                            });

                        Result.CalendarId = calId;
                        Result.Status = MeetingResponseStatus.Success;
                        break;
                    case UserResponse.Declined:
                        // Declining returns no calendar id.
                        DeclineCal(folder, uid);
                        Result.Status = MeetingResponseStatus.Success;
                        break;
                }

                // Runs for every response value that got this far without an exception, including
                // values that match no case. DeleteMessage swallows its own errors, so the status
                // set above stands.
                DeleteMessage(folder, uid);
            }
            catch
            {
                // CalendarId is emptied so ToXml omits it, even if one was assigned before the
                // failure.
                Result.Status = MeetingResponseStatus.ServerError;
                Result.CalendarId = string.Empty;
            }
        }

        /// <summary>
        /// Deletes the message.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="uid">The uid.</param>
        private void DeleteMessage(string folder, uint uid)
        {
            try
            {
                // A failed delete is ignored: the invitation may remain while the response still
                // reports success.
                RemoteWrapper.DeleteMessage(Handler.User, Handler.User.EmailAddress, folder, uid, false);
            }
            catch { }
        }

        /// <summary>
        /// Declines the cal.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="uid">The uid.</param>
        private void DeclineCal(string folder, uint uid)
        {
            // Only the first event in the invitation's calendar part is used. Its UID keys both
            // the declined list and the removal.
            MessageData mData = RemoteWrapper.GetMessage(Handler.User, Handler.User.EmailAddress, folder, uid);
            MessagePartData part = mData.FindCalendarSubPart(mData.mainPart);
            VCalendar icap = VCalendar.Parse(part.GetDecodedString());

            // Load users calendar data
            var calData = RemoteWrapper.GetCalendarEvents(Handler.User, Handler.User.domain, Handler.User.userName, "");

            // remove the event, add to declined list
            string uidEvent = icap.EventList[0].UID;
            // The declined list is keyed by UID, so declining the same event again only refreshes
            // its stored UTC time.
            calData.DeclinedEvents[uidEvent] = new DeclinedEvent { UID = uidEvent, DateTime = DateTime.UtcNow };
            foreach (CalendarEventData evt in calData.Events)
            {
                if (evt.UID == uidEvent)
                {
                    // break leaves the loop right after Remove, so the loop never moves on over
                    // the changed list, and only the first match is removed.
                    calData.Events.Remove(evt);
                    break;
                }
            }

            // The whole calendar data, with the event removed and the decline recorded, is written
            // back in one update.
            RemoteWrapper.UpdateCalendarEvents(Handler.User, Handler.User.domain, Handler.User.userName, "", calData);
        }

        /// <summary>
        /// Accepts the cal.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <param name="uid">The uid.</param>
        /// <param name="busyStatus">The busy status.</param>
        /// <returns></returns>
        private CalendarEventData AcceptCal(string folder, uint uid, BusyStatus busyStatus)
        {
            // The invitation's calendar part is parsed here. After the attendee edits below, that
            // parsed calendar is serialized again and stored as the event's data.
            MessageData mData = RemoteWrapper.GetMessage(Handler.User, Handler.User.EmailAddress, folder, uid);
            MessagePartData part = mData.FindCalendarSubPart(mData.mainPart);
            VCalendar icap = VCalendar.Parse(part.GetDecodedString());

            // Load users calendar data
            var calData = RemoteWrapper.GetCalendarEvents(Handler.User, Handler.User.domain, Handler.User.userName, "");

            // Add a record into users calendar data
            CalendarEventData calendarEventData = new CalendarEventData();
            calendarEventData.UID = icap.EventList[0].UID;

            foreach (EvbeDex.Standards.Calendaring.Attendee a in icap.EventList[0].AttendeeList)
            {
                // A leading "mailto:" (7 characters) is removed from every attendee address, not
                // only from the user's.
                if (a.Address.StartsWithInvariant("mailto:"))
                    a.Address = a.Address.Substring(7);
                // Only the user's own attendee entry has its RSVP value cleared.
                if (a.Address.EqualsInvariant(Handler.User.EmailAddress))
                {
                    a.Rsvp = string.Empty;
                }
            }

            calendarEventData.Data = icap.ToString();
            // Accepted holds the local time as text in the current culture's format.
            calendarEventData.Accepted = DateTime.Now.ToString();

            // remove the event, add the modified one back into calendar event data
            foreach (CalendarEventData calEvent in calData.Events)
            {
                if (calEvent.UID == calendarEventData.UID)
                {
                    // The first stored entry with the same UID is dropped before the new one is
                    // added.
                    calData.Events.Remove(calEvent);
                    break;
                }
            }
            calData.Events.Add(calendarEventData);

            RemoteWrapper.UpdateCalendarEvents(Handler.User, Handler.User.domain, Handler.User.userName, "", calData);

            // The calendar is read back after saving, and the stored entry with this UID is
            // returned. If none is found, the locally built object is returned instead.
            calData = RemoteWrapper.GetCalendarEvents(Handler.User, Handler.User.domain, Handler.User.userName, "");

            foreach (CalendarEventData cdata in calData.Events)
            {
                if (cdata.UID == calendarEventData.UID)
                    return cdata;
            }

            return calendarEventData;
        }

        /// <summary>
        /// Executes the async response.
        /// </summary>
        /// <param name="pr">The pr.</param>
        public override void ExecuteAsyncResponse(PingResponse pr)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts to XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public override void ToXml(XmlTextWriter writer)
        {
            // Status is written as the number of the result's status value, and CalendarId only
            // when it is non-empty.
            writer.WriteStartElement("MeetingResponse", "MeetingResponse");
            writer.WriteStartElement("Result", "MeetingResponse");
            writer.WriteElementString("RequestId", "MeetingResponse", Result.RequestId);
            writer.WriteElementString("Status", "MeetingResponse", ((int)Result.Status).ToString());
            if (Result.CalendarId.HasValue())
                writer.WriteElementString("CalendarId", "MeetingResponse", Result.CalendarId);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads until the end tag named elementName. A Request child is parsed by LoadRequest,
        /// which advances the reader to that child's own end tag; if Request appears more than
        /// once, the last one is kept.
        /// </summary>
        public static MeetingResponse FromXml(XmlTextReader reader, string elementName)
        {
            MeetingResponse retSearch = new MeetingResponse();
            string txt = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant(elementName))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    txt = reader.Name;
                    switch (txt.ToLowerInvariant())
                    {
                        case "request":
                            retSearch.Request = LoadRequest(reader);
                            break;
                    }
                }
            }

            return retSearch;
        }

        /// <summary>
        /// Each text node is assigned to the field named by the last start tag. A non-numeric
        /// UserResponse throws, is caught, and leaves the default value.
        /// </summary>
        private static MeetingResponseRequest LoadRequest(XmlTextReader reader)
        {
            string elementValue = string.Empty;
            MeetingResponseRequest ret = new MeetingResponseRequest();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.EqualsInvariant("request"))
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elementValue = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (elementValue.ToLowerInvariant())
                        {
                            case "userresponse":
                                ret.UserResponse = (UserResponse)int.Parse(reader.Value);
                                break;
                            case "collectionid":
                                ret.CollectionId = reader.Value;
                                break;
                            case "requestid":
                                ret.RequestId = reader.Value;
                                break;
                        }
                    }
                    catch { }
                }
            }

            return ret;
        }
    }
}
