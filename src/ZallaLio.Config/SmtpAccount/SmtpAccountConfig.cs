using System;
using System.Xml;
using EvbeDex.Common;
using ZallaLio.Config.Signatures;

namespace ZallaLio.Config.SmtpAccount
{
    /// <summary>
    /// An outgoing SMTP account of a user: mail sent as emailAddress goes out through this
    /// server instead of the normal delivery.
    /// </summary>
    [Serializable]
    public class SmtpAccountConfig
    {
        public string guid = "";
        public string emailAddress = "";
        public string displayName = "";
        public string address = "";
        public int port = 25;
        public SmtpConnectionEncryptionType encryptionType = SmtpConnectionEncryptionType.None;
        public bool useAuthentication = false;
        public string userName = "";
        public string password = "";
        public SignatureMapOption signatureOption = SignatureMapOption.None;
        public string signatureGuid = "";

        private const string PASSWORDKEY = "REPLACE_WITH_KEY"; // 16 characters

        /// <summary>
        /// The password is written encoded, as the retrieval accounts do.
        /// </summary>
        public void SaveToXml(XmlTextWriter writer)
        {
            writer.WriteStartElement("SmtpAccount");
            writer.WriteElementString("Guid", guid.Trim().ToLowerInvariant());
            writer.WriteElementString("EmailAddress", emailAddress);
            writer.WriteElementString("DisplayName", displayName);
            writer.WriteElementString("Address", address);
            writer.WriteElementString("Port", port.ToString());
            writer.WriteElementString("EncryptionType", encryptionType.ToString());
            writer.WriteElementString("UseAuthentication", useAuthentication.ToString());
            writer.WriteElementString("UserName", userName);
            writer.WriteElementString("Password", CryptographyHelper.EncodeToBase64(0, PASSWORDKEY, password));
            writer.WriteElementString("SignatureOption", signatureOption.ToString());
            writer.WriteElementString("SignatureGuid", signatureGuid);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads from just after the SmtpAccount start element through its end element. Returns
        /// null when the account has no server address.
        /// </summary>
        public static SmtpAccountConfig LoadFromXml(XmlTextReader reader)
        {
            SmtpAccountConfig config = new SmtpAccountConfig();
            string currentTag = "";
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "smtpaccount")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                    currentTag = reader.Name.ToLowerInvariant();
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    string value = reader.Value.Trim();
                    switch (currentTag)
                    {
                        case "guid": config.guid = value; break;
                        case "emailaddress": config.emailAddress = value; break;
                        case "displayname": config.displayName = value; break;
                        case "address": config.address = value; break;
                        case "port": int.TryParse(value, out config.port); break;
                        case "encryptiontype":
                            SmtpConnectionEncryptionType encryption;
                            if (Enum.TryParse(value, true, out encryption))
                                config.encryptionType = encryption;
                            break;
                        case "useauthentication": bool.TryParse(value, out config.useAuthentication); break;
                        case "username": config.userName = value; break;
                        case "password":
                            // A password that fails to decode leaves it empty.
                            try { config.password = CryptographyHelper.DecodeFromBase64(0, PASSWORDKEY, value); }
                            catch { }
                            break;
                        case "signatureoption":
                            SignatureMapOption option;
                            if (Enum.TryParse(value, true, out option))
                                config.signatureOption = option;
                            break;
                        case "signatureguid": config.signatureGuid = value; break;
                    }
                }
            }
            return config.address.Length > 0 ? config : null;
        }
    }
}
