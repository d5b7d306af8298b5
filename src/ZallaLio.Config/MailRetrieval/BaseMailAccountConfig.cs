using System;
using System.Xml;

using EvbeDex.Common;

namespace ZallaLio.Config.MailRetrieval
{
    /// <summary>
    /// Base class for the mail account hierarchy
    /// </summary>
    [Serializable]
    public abstract class BaseMailAccountConfig<T> : IMailAccountConfig where T : BaseMailAccountConfig<T>
    {
        /// <summary>
        /// Initializes a new instance of the BaseMailAccountConfig class
        /// </summary>
        protected BaseMailAccountConfig() 
        {
            // ItemsToImport and Domain are not set here and keep their defaults.
            this.Guid = string.Empty;
            this.ServerAddress = string.Empty;
            this.ServerPort = 0;
            this.Username = string.Empty;
            this.Password = string.Empty;
            this.UseSsl = false;
            this.UserDisplayed = true;
            this.UseOnlyOnce = false;
            this.DeleteEverythingBeforeImport = false;
            this.AccountTypeDescription = string.Empty;
            this.DownloadToFolder = string.Empty;
            this.IsManualRetrieval = false;
            this.EnableSpamFilter = false;
        }

        /// <summary>
        /// Saves the contents of this configuration to the XmlDocument
        /// </summary>
        /// <param name="writer">XmlTextWriter being written to</param>
        public abstract void SaveToXml(XmlTextWriter writer);

        /// <summary>
        /// Saves the base information to the xml writer
        /// </summary>
        /// <param name="writer"></param>
        protected void SaveBaseInformation(XmlTextWriter writer)
        {
            // The password is written only in encoded form; LoadBaseValue decodes it with the same
            // key, so both must stay in step.
            string encodedPassword = CryptographyHelper.EncodeToBase64(0, PASSWORDKEY, Password);

            // The GUID is saved trimmed and in lower case, so saved GUIDs compare without regard
            // to case.
            writer.WriteElementString("Guid", this.Guid.Trim().ToLowerInvariant());
            writer.WriteElementString("Server", this.ServerAddress);
            // Port and booleans are written with ToString, in the form int.Parse and bool.Parse in
            // LoadBaseValue read back.
            writer.WriteElementString("Port", this.ServerPort.ToString());
            writer.WriteElementString("UserName", this.Username);
            writer.WriteElementString("Password", encodedPassword);
            writer.WriteElementString("UseSSL", this.UseSsl.ToString());
            writer.WriteElementString("UserDisplayed", this.UserDisplayed.ToString());
            writer.WriteElementString("UseOnlyOnce", this.UseOnlyOnce.ToString());
            writer.WriteElementString("DeleteAllEmailBeforeImporting", this.DeleteEverythingBeforeImport.ToString());
            writer.WriteElementString("AccountTypeDescription", this.AccountTypeDescription);
            writer.WriteElementString("DownloadToFolder", this.DownloadToFolder);
            writer.WriteElementString("IsManualRetrieval", this.IsManualRetrieval.ToString());
            writer.WriteElementString("EnableSpamFilter", this.EnableSpamFilter.ToString());
            writer.WriteElementString("ItemsToImport", ((int)this.ItemsToImport).ToString());
        }

        /// <summary>
        /// Optional semi-state variable that we can assign our domain to.  Not saved.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>The server address of this account and put in a format that can be used to create a TCP address</summary>
        public virtual string ServerAddress { get; set; }
        /// <summary>The username used to log into this account</summary>
        public string Username { get; set; }
        /// <summary>The password used to log into this account</summary>
        public string Password { get; set; }
        /// <summary>The port the server is running on</summary>
        public virtual int ServerPort { get; set; }
        /// <summary>Globally unique identifier for this account</summary>
        public string Guid { get; set; }
        /// <summary>Whether this account is displayed to the end user or just usable by the system</summary>
        public bool UserDisplayed { get; set; }
        /// <summary>Whether to use this account only once then mark it as disabled</summary>
        public bool UseOnlyOnce { get; set; }
        /// <summary>Whether to use SSL to log into this account</summary>
        public virtual bool UseSsl { get; set; }
        /// <summary>Whether to delete all mail in the destination mailbox before importing</summary>
        public bool DeleteEverythingBeforeImport { get; set; }
        /// <summary>User created description for this account type</summary>
        public string AccountTypeDescription { get; set; }
        /// <summary>The features supported with this account type</summary>
        public MailboxImportItem ItemsToImport { get; set; }
        /// <summary>
        /// These three fields are saved and loaded like the others.
        /// </summary>
        public string DownloadToFolder { get; set; }
        public bool EnableSpamFilter { get; set; }
        public bool IsManualRetrieval { get; set; }

        /// <summary>
        /// Loads a value in relation to the class being instantiated
        /// </summary>
        /// <param name="nodeName">Name of the node with the tag stripped off</param>
        /// <param name="value">Value of the node being processed</param>
        /// <param name="accountConfig">Configuration for the account being loaded</param>
        protected static void LoadBaseValue(string nodeName, string value, ref T accountConfig)
        {
            // Names are compared in lower case; unknown names are ignored.
            switch (nodeName.ToLowerInvariant())
            {
                case "guid": accountConfig.Guid = value; break;
                case "server": accountConfig.ServerAddress = value; break;
                // int.Parse and bool.Parse throw on malformed text, which aborts the whole load,
                // unlike a bad password.
                case "port": accountConfig.ServerPort = int.Parse(value); break;
                case "username": accountConfig.Username = value; break;
                case "password": 
                    // A password that fails to decode leaves the empty default rather than
                    // stopping the load.
                    try { accountConfig.Password = CryptographyHelper.DecodeFromBase64(0, PASSWORDKEY, value); } 
                    catch { }
                    break;
                case "usessl": accountConfig.UseSsl = bool.Parse(value); break;
                case "downloadtofolder": accountConfig.DownloadToFolder = value; break;
                case "enablespamfilter": accountConfig.EnableSpamFilter = bool.Parse(value); break;
                case "ismanualretrieval": accountConfig.IsManualRetrieval = bool.Parse(value); break;
                case "userdisplayed": accountConfig.UserDisplayed = bool.Parse(value); break;
                case "useonlyonce": accountConfig.UseOnlyOnce = bool.Parse(value); break;
                case "deleteallemailbeforeimporting": accountConfig.DeleteEverythingBeforeImport = bool.Parse(value); break;
                case "accounttypedescription": accountConfig.AccountTypeDescription = value; break;
                case "itemstoimport": accountConfig.ItemsToImport = (MailboxImportItem)int.Parse(value); break;
            }
        }

        /// <summary>
        /// Shared by save and load; changing it makes passwords saved before unreadable.
        /// </summary>
        protected const string PASSWORDKEY = "REPLACE_WITH_KEY"; // 16 characters
    }
}
