using System;
using System.Xml;

namespace ZallaLio.Config.MailRetrieval
{
    public interface IMailAccountConfig
    {
        /// <summary>
        /// Connection settings for the remote account that mail is retrieved from.
        /// </summary>
        string Domain { get; set; }
        string ServerAddress { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Port on the remote mail server.
        /// </summary>
        int ServerPort { get; set; }

        /// <summary>
        /// Returns the Guid property of the MailRetrievalAccount object
        /// </summary>		
        string Guid { get; set; }

        /// <summary>
        /// Returns the UserDisplayed property of the MailRetrievalAccount object
        /// </summary>		
        bool UserDisplayed { get; set; }

        /// <summary>
        /// Returns the UseOnlyOnce property of the MailRetrievalAccount object
        /// </summary>		
        bool UseOnlyOnce { get; set; }

        /// <summary>
        /// Returns the UseSsl property of the MailRetrievalAccount object
        /// </summary>		
        bool UseSsl { get; set; }

        /// <summary>
        /// Returns the DeleteEverythingBeforeImport property of the MailRetrievalAccount object
        /// </summary>		
        bool DeleteEverythingBeforeImport { get; set; }

        /// <summary>
        /// Returns the AccountTypeDescription property of the MailRetrievalAccount object
        /// </summary>		
        string AccountTypeDescription { get; set; }

        /// <summary>
        /// Returns the ItemsToImport property of the MailRetrievalAccount object
        /// </summary>		
        MailboxImportItem ItemsToImport { get; set; }

        /// <summary>
        /// Returns the DownloadToFolder property of the MailRetrievalAccount object
        /// </summary>		
        string DownloadToFolder { get; set; }

        /// <summary>
        /// Returns the EnableSpamFilter property of the MailRetrievalAccount object
        /// </summary>		
        bool EnableSpamFilter { get; set; }

        /// <summary>
        /// Returns the IsManual property of the MailRetrievalAccount object
        /// </summary>		
        bool IsManualRetrieval { get; set; }

        /// <summary>
        /// Implementations write their own settings as XML through the given writer.
        /// </summary>
        void SaveToXml(XmlTextWriter writer);
	}
}
