using System;
using System.Xml;

namespace EvbeDex.Events
{
    /// <summary>
    /// Where an owner's alerts go: a popup, an email address and/or an SMS gateway address.
    /// </summary>
    [Serializable]
    public class AlertProfile
    {
        public string Uid = Guid.NewGuid().ToString("n");
        public string Name = "";
        public bool IsDefaultProfile;
        public bool DoPopup;
        public bool DoEmail;
        public bool DoSMS;
        public string EmailAddress = "";
        public string SMSAddress = "";

        /// <summary>The ways the profile alerts, as listed in the profiles grid (Popup, Email, SMS).</summary>
        public string Type
        {
            get
            {
                System.Collections.Generic.List<string> ways = new System.Collections.Generic.List<string>();
                if (DoPopup) ways.Add("Popup");
                if (DoEmail) ways.Add("Email");
                if (DoSMS) ways.Add("SMS");
                return string.Join(", ", ways.ToArray());
            }
        }

        /// <summary>
        /// The profile every owner starts with: popups only, named by its resource id.
        /// </summary>
        public static AlertProfile GetDefaultAlertProfile()
        {
            return new AlertProfile { Name = "@DefaultNotifProfile", IsDefaultProfile = true, DoPopup = true };
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("AlertProfileItem");
            writer.WriteElementString("Uid", Uid ?? "");
            writer.WriteElementString("Name", Name ?? "");
            writer.WriteElementString("IsDefaultProfile", IsDefaultProfile.ToString());
            writer.WriteElementString("DoPopup", DoPopup.ToString());
            writer.WriteElementString("DoEmail", DoEmail.ToString());
            writer.WriteElementString("DoSMS", DoSMS.ToString());
            writer.WriteElementString("EmailAddress", EmailAddress ?? "");
            writer.WriteElementString("SMSAddress", SMSAddress ?? "");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads up to the AlertProfileItem end element; fields not present keep their defaults.
        /// </summary>
        public static AlertProfile FromXML(XmlReader reader)
        {
            AlertProfile profile = new AlertProfile();
            if (reader.IsEmptyElement)
                return profile;
            string currentElement = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "alertprofileitem")
                    break;
                if (reader.NodeType == XmlNodeType.Element)
                    currentElement = reader.Name.ToLowerInvariant();
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    bool flag;
                    switch (currentElement)
                    {
                        case "uid": profile.Uid = reader.Value; break;
                        case "name": profile.Name = reader.Value; break;
                        case "isdefaultprofile": if (bool.TryParse(reader.Value, out flag)) profile.IsDefaultProfile = flag; break;
                        case "dopopup": if (bool.TryParse(reader.Value, out flag)) profile.DoPopup = flag; break;
                        case "doemail": if (bool.TryParse(reader.Value, out flag)) profile.DoEmail = flag; break;
                        case "dosms": if (bool.TryParse(reader.Value, out flag)) profile.DoSMS = flag; break;
                        case "emailaddress": profile.EmailAddress = reader.Value; break;
                        case "smsaddress": profile.SMSAddress = reader.Value; break;
                    }
                }
            }
            return profile;
        }
    }
}
