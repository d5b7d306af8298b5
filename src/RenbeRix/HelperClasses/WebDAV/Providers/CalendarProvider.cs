using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.Config.Calendaring;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Types;
using CalendarEventData = ZallaLio.Config.Calendaring.CalendarEventData;

namespace RenbeRix.HelperClasses.WebDAV.Providers
{
    /// <summary>
    /// A calendar of the logged-in user as a CalDAV calendar collection: webdav/cal is the
    /// default calendar, webdav/{guid} the calendar of that name. Each event is the file UID.ics.
    /// </summary>
    public class CalendarProvider : ResourceProviderBase
    {
        private UserData _user;
        private CalendarData _calendar;

        public CalendarProvider(HttpApplication context, RequestSettings requestSettings)
            : base(context, requestSettings)
        {
            // "WebDAV/cal/" names the default calendar (empty name), "WebDAV/{guid}/" that calendar.
            string[] fragments = Context.RelativePath().Trim('/').Split('/');
            CalendarName = fragments.Length > 1 && !fragments[1].EqualsInvariant("cal") ? fragments[1] : "";
        }

        /// <summary>
        /// The store's name of the calendar ("" for the default one)
        /// </summary>
        protected string CalendarName { get; private set; }

        public override string DisplayName
        {
            get { return CalendarName.HasValue() ? CalendarName : "Calendar"; }
        }

        /// <summary>
        /// The user of the request's login
        /// </summary>
        protected UserData User
        {
            get
            {
                if (_user == null)
                    _user = RemoteWrapper.Login(RequestSettings.AuthenticationInfo.UserName, RequestSettings.AuthenticationInfo.Password, false);
                return _user;
            }
        }

        /// <summary>
        /// The calendar's events, read once per request
        /// </summary>
        protected CalendarData Calendar
        {
            get
            {
                if (_calendar == null)
                    _calendar = RemoteWrapper.GetCalendarEvents(User, User.Domain, User.UserName, CalendarName);
                return _calendar;
            }
        }

        public override CommandResult Get(string path)
        {
            CalendarEventData ev = FindEvent(path);
            if (ev == null)
                return new CommandResult() { ResultCode = 404, ResultError = "Not Found" };
            Context.Response.ContentType = "text/calendar";
            Context.Response.AppendHeader("ETag", "\"" + CalendarResource.GetETag(ev.Data) + "\"");
            return new CommandResult() { ResultCode = 200, ResultText = ev.Data };
        }

        public override CommandResult Put(string path, string Content, bool create, string ifExistsETag)
        {
            string uid = FileUid(path);
            if (!uid.HasValue())
                return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            // The body must be an iCalendar object with an event.
            if (EvbeDex.Standards.Calendaring.VCalendar.Parse(Content).EventList.Count == 0)
                return new CommandResult() { ResultCode = 415, ResultError = "Unsupported Media Type" };

            CalendarEventData ev = FindEvent(path);
            if (ev != null && create)
                return new CommandResult() { ResultCode = 204 };
            if (ev != null && ifExistsETag != null && ifExistsETag != CalendarResource.GetETag(ev.Data))
                return new CommandResult() { ResultCode = 412, ResultError = "Precondition Failed" };

            int code = 204;
            if (ev == null)
            {
                ev = new CalendarEventData();
                ev.UID = uid;
                Calendar.Events.Add(ev);
                code = 201;
            }
            ev.Data = Content;
            RemoteWrapper.UpdateCalendarEvents(User, User.Domain, User.UserName, CalendarName, Calendar, "WebDAV");
            Context.Response.AppendHeader("ETag", "\"" + CalendarResource.GetETag(Content) + "\"");
            return new CommandResult() { ResultCode = code };
        }

        public override CommandResult Delete(string path)
        {
            CalendarEventData ev = FindEvent(path);
            if (ev == null)
                return new CommandResult() { ResultCode = 404, ResultError = "Not Found" };
            Calendar.Events.Remove(ev);
            RemoteWrapper.UpdateCalendarEvents(User, User.Domain, User.UserName, CalendarName, Calendar, "WebDAV");
            return new CommandResult() { ResultCode = 204 };
        }

        protected override void EnsureFileResources()
        {
            if (_fileResources == null)
            {
                _fileResources = new List<WebDAVResource>();
                foreach (CalendarEventData ev in Calendar.Events)
                    _fileResources.Add(new CalendarResource(ev, VirtualPath));
            }
        }

        /// <summary>
        /// The calendar collection's properties (RFC 4791 5.2); getctag changes whenever an event does.
        /// </summary>
        protected override WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            var resourceType = new WebDAVProperty("resourcetype", Namespaces.DAV, "");
            resourceType.SubProperties.Add(new WebDAVProperty("collection", Namespaces.DAV, ""));
            resourceType.SubProperties.Add(new WebDAVProperty("calendar", Namespaces.CalDAV, ""));
            thisCollection.Properties.Add(resourceType);
            var components = new WebDAVProperty("supported-calendar-component-set", Namespaces.CalDAV, "");
            var component = new WebDAVProperty("comp", Namespaces.CalDAV, "");
            component.Attributes["name"] = "VEVENT";
            components.SubProperties.Add(component);
            thisCollection.Properties.Add(components);
            var etags = new StringBuilder();
            foreach (CalendarEventData ev in Calendar.Events)
                etags.Append(ev.UID).Append(CalendarResource.GetETag(ev.Data));
            thisCollection.Properties.Add(new WebDAVProperty("getctag", Namespaces.CalServer, CalendarResource.GetETag(etags.ToString())));
            return base.BuildSelfCollection(thisCollection);
        }

        /// <summary>
        /// The event the path's file name ("UID.ics") names, or null
        /// </summary>
        private CalendarEventData FindEvent(string path)
        {
            string uid = FileUid(path);
            if (!uid.HasValue())
                return null;
            return Calendar.FindEvent(uid);
        }

        private static string FileUid(string path)
        {
            string name = HttpUtility.UrlDecode(path.Substring(path.LastIndexOf('/') + 1));
            return name.EndsWith(".ics", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) : name;
        }
    }
}
