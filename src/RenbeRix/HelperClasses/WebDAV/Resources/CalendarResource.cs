using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EvbeDex.Standards.Calendaring;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using ZallaLio.Config.Calendaring;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Types;

namespace RenbeRix.HelperClasses.WebDAV.Resources
{
    /// <summary>
    /// One stored calendar event (its iCalendar text) as the file "UID.ics" of a calendar collection.
    /// </summary>
    public class CalendarResource : FileResource
    {
        private CalendarEventData Data { get; set; }

        /// <summary>
        /// Base64 MD5 of the event's text: it changes whenever the text does.
        /// </summary>
        public override string ETag
        {
            get { return GetETag(Data.Data); }
        }

        public CalendarResource(CalendarEventData data, string virtualPath)
        {
            Data = data;
            CreateProperties(virtualPath);
        }

        /// <summary>
        /// The ETag of an event's text
        /// </summary>
        public static string GetETag(string text)
        {
            using (var md5 = MD5.Create())
                return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
        }

        public override bool MeetsCalQueryFilter(CalQueryFilter filter)
        {
            return Meets(filter, VCalendar.Parse(Data.Data), null, null);
        }

        /// <summary>
        /// Evaluates one node of a calendar-query filter (RFC 4791 9.7). component is the event or
        /// task a comp-filter selected, property the name a prop-filter selected.
        /// </summary>
        private bool Meets(CalQueryFilter filter, VCalendar calendar, CalendarComponent component, string property)
        {
            switch (filter.Type)
            {
                case CalQueryFilterType.Filter:
                    return filter.SubQueries.All(sub => Meets(sub, calendar, component, property));
                case CalQueryFilterType.Comp:
                    string name = filter.Attributes["name"].ToUpperInvariant();
                    if (name == "VCALENDAR")
                        return filter.SubQueries.All(sub => Meets(sub, calendar, null, null));
                    IEnumerable<CalendarComponent> components = name == "VEVENT" ? calendar.EventList.Cast<CalendarComponent>()
                        : name == "VTODO" ? calendar.TodoList.Cast<CalendarComponent>() : Enumerable.Empty<CalendarComponent>();
                    // <is-not-defined/> inside a comp-filter: no component of that kind.
                    if (filter.SubQueries.Any(sub => sub.Type == CalQueryFilterType.NotDefined))
                        return !components.Any();
                    return components.Any(c => filter.SubQueries.All(sub => Meets(sub, calendar, c, null)));
                case CalQueryFilterType.TimeRange:
                    return InTimeRange(filter, calendar, component);
                case CalQueryFilterType.Prop:
                    string propName = filter.Attributes["name"];
                    if (filter.SubQueries.Any(sub => sub.Type == CalQueryFilterType.NotDefined))
                        return PropertyValues(propName).Count == 0;
                    if (PropertyValues(propName).Count == 0)
                        return false;
                    return filter.SubQueries.All(sub => Meets(sub, calendar, component, propName));
                case CalQueryFilterType.Param:
                    // The parameter is defined on a line of the property.
                    string param = ";" + filter.Attributes["name"] + "=";
                    bool defined = PropertyLines(property).Any(line => line.Split(':')[0].IndexOf(param, StringComparison.OrdinalIgnoreCase) >= 0);
                    return filter.SubQueries.Any(sub => sub.Type == CalQueryFilterType.NotDefined) ? !defined : defined;
                case CalQueryFilterType.Text:
                    // i;ascii-casemap substring match (the default collation) on the property's values.
                    string text = filter.Attributes["text"];
                    bool found = PropertyValues(property).Any(v => v.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                    return filter.Attributes["negate"] == "yes" ? !found : found;
                case CalQueryFilterType.NotDefined:
                    // Handled by the comp-filter or prop-filter holding it.
                    return true;
            }
            Logging.LogException("Unsupported CalQueryFilter", "");
            return false;
        }

        /// <summary>
        /// A time-range (UTC "yyyyMMddTHHmmssZ"; a missing end is open) against an event's
        /// occurrences, or a task's start.
        /// </summary>
        private static bool InTimeRange(CalQueryFilter filter, VCalendar calendar, CalendarComponent component)
        {
            DateTime start = ParseUtc(filter.Attributes["start"], DateTime.MinValue);
            DateTime end = ParseUtc(filter.Attributes["end"], DateTime.MaxValue);
            var ev = component as Event;
            if (ev != null)
                return ev.DatesInRange(start, end, calendar, TimeSpan.Zero).Length > 0;
            if (component != null && component.DateStart.IsSet)
                return component.DateStart.Date >= start && component.DateStart.Date < end;
            return true;
        }

        private static DateTime ParseUtc(string value, DateTime missing)
        {
            DateTime date;
            if (value.HasValue() && DateTime.TryParseExact(value, "yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date))
                return date;
            return missing;
        }

        /// <summary>
        /// The unfolded lines of the event's text that hold the named property
        /// </summary>
        private List<string> PropertyLines(string name)
        {
            var lines = new List<string>();
            if (!name.HasValue())
                return lines;
            // Folded lines (RFC 5545 3.1) continue with a space or tab.
            string unfolded = (Data.Data ?? "").Replace("\r\n ", "").Replace("\r\n\t", "").Replace("\n ", "").Replace("\n\t", "");
            foreach (string line in unfolded.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase) || line.StartsWith(name + ";", StringComparison.OrdinalIgnoreCase))
                    lines.Add(line);
            }
            return lines;
        }

        private List<string> PropertyValues(string name)
        {
            return PropertyLines(name).Select(line => line.Substring(line.IndexOf(':') + 1)).ToList();
        }

        private void CreateProperties(string virtualPath)
        {
            string text = Data.Data ?? "";
            Properties.Add(new WebDAVProperty("resourcepath", Namespaces.DAV, virtualPath + Data.UID + ".ics"));
            Properties.Add(new WebDAVProperty("getetag", Namespaces.DAV, ETag));
            Properties.Add(new WebDAVProperty("resourcetype", Namespaces.DAV, ""));
            Properties.Add(new WebDAVProperty("getcontenttype", Namespaces.DAV, "text/calendar; component=vevent"));
            Properties.Add(new WebDAVProperty("getcontentlength", Namespaces.DAV, Encoding.UTF8.GetByteCount(text).ToString()));
            Properties.Add(new WebDAVProperty("calendar-data", Namespaces.CalDAV, text));
            var privilegeSet = new WebDAVProperty("current-user-privilege-set", Namespaces.DAV, "");
            foreach (var right in new[] { "read", "write", "write-properties", "write-content" })
                privilegeSet.SubProperties.Add(Providers.ResourceProviderBase.CreatePrivilege(right));
            Properties.Add(privilegeSet);
        }
    }
}
