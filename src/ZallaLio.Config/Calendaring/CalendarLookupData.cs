using System;
using System.Globalization;
using System.Xml;

namespace ZallaLio.Config.Calendaring
{
    /// <summary>
    /// Defines calendar lookup data for a single calendar
    /// </summary>
    [Serializable]
    public class CalendarLookupData
    {
        /// <summary>
        /// The guid of the lookup data
        /// </summary>
        public string guid = "";

        /// <summary>
        /// The userName of the authenticating user
        /// </summary>
        public string userName = "";

        /// <summary>
        /// The password of the authenticating user
        /// </summary>
        public string password = "";

        /// <summary>
        /// The name of the calendar
        /// </summary>
        public string calendarName = "";

        /// <summary>
        /// The owner of the calendar being shared
        /// </summary>
        public string shareOwner = "";

        /// <summary>
        /// The type of calendar: MailAccount, PublishedCalendar, SharedCalendar
        /// </summary>
        public string type = "";

        /// <summary>
        /// The last accessed time; DateTime.MinValue stands for never accessed.
        /// </summary>
        public DateTime lastAccessed = DateTime.MinValue;

        /// <summary>
        /// The last number handed to an event of the published calendar feed.
        /// </summary>
        public int lastCounter;

        /// <summary>
        /// The stssync protocol version of an Add To Outlook connection ("1.0", "1.1", "3.0"), its
        /// display name and description; empty for other lookups.
        /// </summary>
        public string stsVersion = "", friendlyName = "", description = "";

        public string StsVersion { get { return stsVersion; } set { stsVersion = value; } }
        public string FriendlyName { get { return friendlyName; } set { friendlyName = value; } }
        public string Description { get { return description; } set { description = value; } }

        public string Guid { get { return guid; } set { guid = value; } }
        public string UserName { get { return userName; } set { userName = value; } }
        public string Password { get { return password; } set { password = value; } }
        public string CalendarName { get { return calendarName; } set { calendarName = value; } }
        public string ShareOwner { get { return shareOwner; } set { shareOwner = value; } }
        public string CalendarType { get { return type; } set { type = value; } }
        public int LastCounter { get { return lastCounter; } set { lastCounter = value; } }
        public DateTime LastSyncTimeUtc { get { return lastAccessed; } set { lastAccessed = value; } }

        /// <summary>
        /// Reads from just after a Calendar start element through its end element. A date that
        /// fails to parse leaves lastAccessed at DateTime.MinValue.
        /// </summary>
        public static CalendarLookupData LoadFromXml(XmlTextReader reader)
        {
            CalendarLookupData lookup = new CalendarLookupData();
            string curElement = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "calendar")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    curElement = reader.Name;
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (curElement.ToLowerInvariant())
                    {
                        case "guid":
                            lookup.guid = reader.Value;
                            break;
                        case "username":
                            lookup.userName = reader.Value;
                            break;
                        case "password":
                            lookup.password = reader.Value;
                            break;
                        case "calendarname":
                            lookup.calendarName = reader.Value;
                            break;
                        case "shareowner":
                            lookup.shareOwner = reader.Value;
                            break;
                        case "type":
                            lookup.type = reader.Value;
                            break;
                        case "stsversion":
                            lookup.stsVersion = reader.Value;
                            break;
                        case "friendlyname":
                            lookup.friendlyName = reader.Value;
                            break;
                        case "description":
                            lookup.description = reader.Value;
                            break;
                        case "lastcounter":
                            int.TryParse(reader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out lookup.lastCounter);
                            break;
                        case "lastaccessed":
                            DateTime.TryParse(reader.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out lookup.lastAccessed);
                            break;
                    }
                }
            }
            return lookup;
        }

        public void SaveToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("Calendar");
            writer.WriteElementString("Guid", guid);
            writer.WriteElementString("UserName", userName);
            writer.WriteElementString("Password", password);
            writer.WriteElementString("CalendarName", calendarName);
            writer.WriteElementString("ShareOwner", shareOwner);
            writer.WriteElementString("Type", type);
            writer.WriteElementString("LastAccessed", lastAccessed.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("LastCounter", lastCounter.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("StsVersion", stsVersion);
            writer.WriteElementString("FriendlyName", friendlyName);
            writer.WriteElementString("Description", description);
            writer.WriteEndElement();
        }
    }
}
