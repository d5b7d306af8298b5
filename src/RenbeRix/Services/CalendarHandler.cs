/*
 * Handle turns a stored calendar export into list events on the response. It decrypts the saved
 * password, logs in, checks share access, fetches the calendar and adds each event occurrence from
 * one month back to two months ahead. If login or share access fails, it adds a single error event
 * spanning a week either side of now and stops. Every added event takes its number from
 * cld.LastCounter, which is pre-incremented, so numbers continue from the last value stored in
 * cld.
 */
namespace RenbeRix.Services
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using ZallaLio;
    using ZallaLio.Config;
    using ZallaLio.Config.Calendaring;
    using EvbeDex.Standards.Calendaring;
    using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
    using ZallaLio.RemoteInterface;
    using ZallaLio.RemoteInterface.DataClasses;
    using ZallaLio.RemoteInterface.Sharing;
    using RenbeRix.HelperClasses;
    using EvbeDex.Common.Utilities;
    using RenbeRix.HelperClasses.Users;
    using RenbeRix.HelperClasses.Misc;


    public class CalendarHandler
    {
        public static void Handle(CalendarLookupData cld, WssListResponse gen)
        {
            CryptographyHelper cryptor = new CryptographyHelper(0);
            // The key joins the user name with a fixed suffix, so the password only decodes under
            // the same user name it was exported with.
            cryptor.SetKey(cld.UserName + "KEY_SUFFIX_PLACEHOLDER", null);
            string password = cryptor.DecodeFromBase64(cld.Password);
            UserData ud = RemoteWrapper.Login(cld.UserName, password, false);
            if (ud == UserData.Empty)
            {
                gen.AddEvent(++cld.LastCounter, "ZallaLio Calendaring Error", "Your password has been changed since you exported this Calendar. You will need to re-export each time you change your password", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
                return;
            }

            ShareAccess accessToShare = WebHelper.GetAccessToShareWS(ud, cld.ShareOwner, SharingItem.Calendar, cld.CalendarName);
            // An empty ShareOwner means the user's own calendar, so the access check only blocks
            // requests for someone else's share.
            if (cld.ShareOwner != "" && accessToShare == ShareAccess.None)
            {
                gen.AddEvent(++cld.LastCounter, "ZallaLio Calendaring Error", "You do not have access to this share.", "Error", "Error", DateTime.Now.AddDays(-7), DateTime.Now.AddDays(7));
                return;
            }

            //save the last time we ran the sync
            cld.LastSyncTimeUtc = DateTime.Now;

            
            CalendarData Calendar = RemoteWrapper.GetCalendarEvents(ud,
                                                                    ud.Domain,
                                                                    cld.ShareOwner == "" ? ud.UserName : cld.ShareOwner,
                                                                    cld.CalendarName);

            Calendar.ParseAllEvents();
            // The time zone comes from the requesting user's own mail settings, even when the
            // calendar is shared from another owner.
            int timeIdx = UserCache.GetUsersMailSettings(ud, ud.EmailAddress).TimeZoneIndex;
            foreach (VCalendar Event in Calendar.ParsedEvents)
            {
                foreach (CalendarEvent theEvent in Event.EventList)
                {
                    DateTime now = DateTime.UtcNow;
                    // The window is recomputed from UtcNow for each event, so its bounds can move
                    // slightly between events.
                    DateTime[] dates = theEvent.DatesInRange(now.AddMonths(-1), now.AddMonths(2), Event, timeIdx);

                    for (int i = 0; i < dates.Length; ++i)
                    {
                        DateTime date = dates[i];

                        // Start and end get separate biases, so an occurrence that crosses a
                        // daylight-saving change shifts each end by the offset in force at that
                        // moment.
                        TimeSpan sBias = theEvent.GetBias(date, timeIdx);
                        TimeSpan eBias = theEvent.GetBias(date.Add(theEvent.Duration), timeIdx);
                        // Any access other than Availability, including None on one's own
                        // calendar, sends full details.
                        if (accessToShare != ShareAccess.Availability)
                            //Only send names and locations if the user has permission to view them
                            gen.AddEvent(++cld.LastCounter, theEvent.Summary, theEvent.Description, theEvent.Location, "", date - sBias, date.Add(theEvent.Duration) - eBias);
                        else
                            //Otherwise just send busy time information
                            gen.AddEvent(++cld.LastCounter, "Busy Time", "", "", "", date - sBias, date.Add(theEvent.Duration) - eBias);

                    }
                }
            }
        }
    }
}
