using System;
using System.Globalization;
using System.Xml;

namespace EvbeDex.Events
{
    /// <summary>
    /// An alert shown in the web interface until it is dismissed or snoozed.
    /// </summary>
    [Serializable]
    public class PopupAlertItem
    {
        public string Guid = System.Guid.NewGuid().ToString("n");
        public string Subject = "";
        public string Text = "";
        public DateTime TimeOccuredUTC = DateTime.UtcNow;
        public DateTime SnoozeTimeUTC = DateTime.MinValue;
        /// <summary>
        /// Set for calendar reminders, which are raised at TimeOccuredUTC.
        /// </summary>
        public bool IsReminder;
        /// <summary>
        /// The page of the alert's item, "{0}" standing for the site's root (empty when there is none).
        /// </summary>
        public string relatedUrl = "";

        public PopupAlertItem()
        {
        }

        public PopupAlertItem(string subject, string text, DateTime timeOccuredUTC) : this(subject, text, timeOccuredUTC, false)
        {
        }

        public PopupAlertItem(string subject, string text, DateTime timeOccuredUTC, bool isReminder)
        {
            Subject = subject;
            Text = text;
            TimeOccuredUTC = timeOccuredUTC;
            IsReminder = isReminder;
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("PopupAlertItem");
            writer.WriteElementString("Guid", Guid);
            writer.WriteElementString("Subject", Subject ?? "");
            writer.WriteElementString("Text", Text ?? "");
            writer.WriteElementString("TimeOccuredUTC", TimeOccuredUTC.ToBinary().ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("SnoozeTimeUTC", SnoozeTimeUTC.ToBinary().ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("IsReminder", IsReminder.ToString());
            writer.WriteElementString("RelatedUrl", relatedUrl ?? "");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads up to the PopupAlertItem end element; fields not present keep their defaults.
        /// </summary>
        public static PopupAlertItem FromXML(XmlReader reader)
        {
            PopupAlertItem item = new PopupAlertItem();
            if (reader.IsEmptyElement)
                return item;
            string currentElement = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "popupalertitem")
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                    currentElement = reader.Name.ToLowerInvariant();
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    try
                    {
                        switch (currentElement)
                        {
                            case "guid": item.Guid = reader.Value; break;
                            case "subject": item.Subject = reader.Value; break;
                            case "text": item.Text = reader.Value; break;
                            case "timeoccuredutc": item.TimeOccuredUTC = DateTime.FromBinary(long.Parse(reader.Value, CultureInfo.InvariantCulture)); break;
                            case "snoozetimeutc": item.SnoozeTimeUTC = DateTime.FromBinary(long.Parse(reader.Value, CultureInfo.InvariantCulture)); break;
                            case "isreminder": item.IsReminder = bool.Parse(reader.Value); break;
                            case "relatedurl": item.relatedUrl = reader.Value; break;
                        }
                    }
                    catch (FormatException) { }
                }
            }
            return item;
        }
    }
}
