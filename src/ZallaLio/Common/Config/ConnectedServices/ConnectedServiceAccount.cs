using System;
using System.Xml;

namespace ZallaLio.Common.Config.ConnectedServices
{
    /// <summary>
    /// An outside account (cloud storage, a Google account) a user has connected to the web interface.
    /// </summary>
    [Serializable]
    public class ConnectedServiceAccount
    {
        // Properties, as the list binds them.
        public Guid ID { get; set; } = Guid.NewGuid();
        public ServiceAccountType Type { get; set; }
        public string FriendlyName { get; set; } = "";
        /// <summary>The grant the service gave (its refresh token, or its access token where it gives no other).</summary>
        public string OAuthRefreshToken { get; set; } = "";

        /// <summary>The account's type as the list shows it.</summary>
        public string TypeStr { get { return Type.ToString(); } }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("connectedServiceAccount");
            writer.WriteAttributeString("id", ID.ToString("n"));
            writer.WriteAttributeString("type", Type.ToString());
            writer.WriteAttributeString("name", FriendlyName ?? "");
            writer.WriteAttributeString("token", OAuthRefreshToken ?? "");
            writer.WriteEndElement();
        }

        public static ConnectedServiceAccount FromXML(XmlReader reader)
        {
            return new ConnectedServiceAccount
            {
                ID = new Guid(reader.GetAttribute("id")),
                Type = (ServiceAccountType)Enum.Parse(typeof(ServiceAccountType), reader.GetAttribute("type"), true),
                FriendlyName = reader.GetAttribute("name") ?? "",
                OAuthRefreshToken = reader.GetAttribute("token") ?? ""
            };
        }
    }

    public enum ServiceAccountType
    {
        Google,
        GoogleDrive,
        GoogleCloudConnect,
        Dropbox,
        OneDrive
    }
}
