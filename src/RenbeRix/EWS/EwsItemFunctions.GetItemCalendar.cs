/*
 * Answers a GetItem request for calendar items by fetching all requested events in one remote call
 * and building one calendar item response per requested id. Every item adds exactly one entry to
 * rmt and one to ict, whether it succeeds or fails, so the two lists stay index-aligned. A failure
 * on one item is logged and reported as item-not-found without stopping the rest.
 */
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions
    {

        private void GetItemCalendars(GetItemType request, string folderPath, UserData user, string ownerEmail, List<EwsFolderRequestItemId> itemIds, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict, string originalPath)
        {
            // The calendar id is the second '|' segment, so "Work|abc" and "Work|abc|x" both give
            // "abc"; a path without '|' falls back to "Calendar_".
            string id = folderPath.IndexOf('|') > -1 ? folderPath.Split('|')[1] : "Calendar_";
            Dictionary<string, CalendarEventData> eventsLookup = RemoteWrapper.GetSpecificCalendarEvents(user, user.Domain, ownerEmail.Split('@')[0], id, itemIds.Select(p=>p.ItemId).ToList());
            foreach (EwsFolderRequestItemId item in itemIds)
            {
                try
                {
                    // A null lookup or an id missing from it leaves eventData null here instead of
                    // throwing.
                    CalendarEventData eventData = eventsLookup?.GetValueOrDefault(item.ItemId);
                    CalendarItemType calendarItem = new CalendarItemType();
                    // The owner's user record is fetched only when the owner differs from the
                    // requesting user; otherwise null is passed.
                    SetCalendarItemProperties(request.ItemShape, eventData, calendarItem, folderPath, ownerEmail.EqualsInvariant(user.EmailAddress) ? null : RemoteWrapper.GetUser(user, ownerEmail));
                    ItemInfoResponseMessageType rmtData = new ItemInfoResponseMessageType();
                    rmtData.Items = new ArrayOfRealItemsType { Items = new ItemType[] { calendarItem } };
                    rmtData.ResponseClass = ResponseClassType.Success;
                    rmtData.ResponseCode = ResponseCodeType.NoError;
                    rmtData.ResponseCodeSpecified = true;
                    rmt.Add(rmtData);
                    ict.Add(ItemsChoiceType4.GetItemResponseMessage);
                }
                catch (Exception e)
                {
                    RecordGetItemException(originalPath, item, e, rmt, ict);
                }
            }
        }
        /// <summary>
        /// Logs the failure with folder and ids, then appends an error message and its choice
        /// entry, mirroring the success path.
        /// </summary>
        private static void RecordGetItemException(string originalPath, EwsFolderRequestItemId item, Exception ex, List<ResponseMessageType> rmt, List<ItemsChoiceType4> ict)
        {
            Utility.AddEWSLog($"Folder [{ originalPath}] fullid [{ item.FullId}] itemID [{ item.ItemId}] Exception: { ex}");
            ItemInfoResponseMessageType errorData = new ItemInfoResponseMessageType();
            errorData.ResponseClass = ResponseClassType.Error;
            errorData.ResponseCode = ResponseCodeType.ErrorItemNotFound;
            errorData.ResponseCodeSpecified = true;
            errorData.MessageText = $"The specified object was not found in the store. Folder [{ originalPath}] fullid [{ item.FullId}] itemID [{ item.ItemId}]";
            errorData.DescriptiveLinkKey = 0;
            errorData.DescriptiveLinkKeySpecified = true;
            errorData.MessageXml = new ResponseMessageTypeMessageXml() { Any = new System.Xml.XmlElement[0]};
            rmt.Add(errorData);
            ict.Add(ItemsChoiceType4.GetItemResponseMessage);
        }
    }
}
