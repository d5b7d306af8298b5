/*
 * Defines the data-only result structures returned by the domain administration web service,
 * nested inside the partial svcDomainAdmin class so they sit alongside its web methods. All but
 * DomainStatInfo and PropertyResultData carry the same Result, ResultCode and Message fields, with
 * a payload after them. The WebServiceDescription attributes attach field descriptions, and the
 * structs hold no behaviour of their own.
 */
using System.Web;
using System.Web.Services;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common;
using EvbeDex.Common.Attributes;
using EvbeDex.Common.Utilities;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
    /// <summary>
    /// This web service handles all functions dealing with domains.
    /// </summary>
    public partial class svcDomainAdmin : WebService
    {
        #region Structures
        /// <summary>
        /// The limits are plain numbers in which 0 means no limit, so a caller that reads 0 as
        /// "nothing allowed" will misreport the domain. MaxDomainSizeInMB is a long while the other
        /// limits are int, so code copying between them must not narrow it.
        /// </summary>
        public struct DomainSettingsResult
        {
            /// <summary>
            /// These are public fields rather than properties, and an ASMX service serializes
            /// public fields into the SOAP response, so renaming one changes the message shape that
            /// clients see.
            /// </summary>
            public bool Result;
            public int ResultCode;
            public string Message;
            [WebServiceDescription("The IP Address on which the domain listens.")]
            public string ServerIP;
            [WebServiceDescription("The physical path to the domain data files.")]
            public string Path;
            [WebServiceDescription("The port on which the domain listens for IMAP connections.")]
            public int ImapPort;
            [WebServiceDescription("The port on which the domain listens for POP connections.")]
            public int PopPort;
            [WebServiceDescription("The port on which the domain listens for SMTP connections.")]
            public int SmtpPort;
            [WebServiceDescription("The max number of user aliases for the domain (0=unlimited).")]
            public int MaxAliases;
            [WebServiceDescription("The max number of domain aliases for the domain (0=unlimited).")]
            public int MaxDomainAliases;
            [WebServiceDescription("The max number of mailing lists for the domain (0=unlimited).")]
            public int MaxLists;
            [WebServiceDescription("The max amount of disk space allowed to the domain (0=unlimited).")]
            public long MaxDomainSizeInMB;
            [WebServiceDescription("The max number of users for the domain (0=unlimited).")]
            public int MaxDomainUsers;
            [WebServiceDescription("This value is no longer used.")]
            public int MaxMailboxSizeInMB;
            [WebServiceDescription("The max size allowed per message (0=unlimited).")]
            public int MaxMessageSize;
            [WebServiceDescription("The max number of receipients per message (0=unlimited).")]
            public int MaxRecipients;
            [WebServiceDescription("True to allow domain administrators to create domain aliases.")]
            public bool ShowDomainAliasMenu;
            [WebServiceDescription("True to allow domain users to set up content filters.")]
            public bool ShowContentFilteringMenu;
            [WebServiceDescription("True to allow domain users to modify spam settings.")]
            public bool ShowSpamMenu;
            [WebServiceDescription("This value is no longer used.")]
            public bool ShowStatsMenu;
            [WebServiceDescription("True to allow domain administrators to modify mailing lists.")]
            public bool ShowListMenu;
            [WebServiceDescription("True if SMTP Authentication is required.")]
            public bool RequireSmtpAuthentication;
            [WebServiceDescription("The username for mailing list commands.")]
            public string ListCommandAddress;
        }

        public struct DomainUserInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WebServiceDescription("An array of users for the domain.")]
            public string[] Users;
            [WebServiceDescription("An array of domain aliases associated to the domain.")]
            public string[] DomainAliases;
            [WebServiceDescription("True if the domain has a catch-all.")]
            public bool CatchAll;
        }

        /// <summary>
        /// This has the same shape as DomainUserInfoResult, but Users and DomainAliases hold
        /// PropertyResultData entries, each a name with its own string properties, instead of bare
        /// names. CatchAll has no description attribute here.
        /// </summary>
        public struct DomainUserInfoWithPropertiesResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public PropertyResultData[] Users;
            public PropertyResultData[] DomainAliases;
            public bool CatchAll;
        }

        /// <summary>
        /// This struct has no Result, ResultCode or Message fields, so on its own it cannot signal
        /// success or failure. It pairs a domain name with the traffic and size counters, all held
        /// as long.
        /// </summary>
        public struct DomainStatInfo
        {
            [WebServiceDescription("The name of the domain.")]
            public string DomainName;
            [WebServiceDescription("The number of messages received.")]
            public long MessagesReceived;
            [WebServiceDescription("The number of messages sent.")]
            public long MessagesSent;
            [WebServiceDescription("The number of bytes received.")]
            public long BytesReceived;
            [WebServiceDescription("The number of bytes sent.")]
            public long BytesSent;
            [WebServiceDescription("The size of the domain on disk.")]
            public long BytesSize;
        }

        /// <summary>
        /// Data holds zero or more name-and-properties entries and can be null unless the code that
        /// fills it assigns an array.
        /// </summary>
        public struct GenericPropertyResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            public PropertyResultData[] Data;
        }

        public struct GenericResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
        }

        public struct PrimaryDomainAdminResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WebServiceDescription("The username of the primary domain administrator.")]
            public string PrimaryAdmin;
        }

        /// <summary>
        /// Properties is a plain string array with no key structure, so its meaning depends
        /// entirely on the method that fills it.
        /// </summary>
        public struct PropertyResultData
        {
            public string Name;
            public string[] Properties;
        }

        public struct SettingsRequestResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            /// <summary>
            /// Each entry is one string in key=value form, so callers must split each one
            /// themselves. The lower-case field name appears as written in the serialized response.
            /// </summary>
            [WebServiceDescription("An array of 'key=value' pairs containing the setting values.")]
            public string[] settingValues;
        }

        /// <summary>
        /// This carries the same counters as DomainStatInfo, but adds the status fields and drops
        /// the name, so it reports statistics for a single item whose identity the caller already
        /// knows.
        /// </summary>
        public struct StatInfoResult
        {
            public bool Result;
            public int ResultCode;
            public string Message;
            [WebServiceDescription("The number of messages received.")]
            public long MessagesReceived;
            [WebServiceDescription("The number of messages sent.")]
            public long MessagesSent;
            [WebServiceDescription("The number of bytes received.")]
            public long BytesReceived;
            [WebServiceDescription("The number of bytes sent.")]
            public long BytesSent;
            [WebServiceDescription("The size of the item on disk.")]
            public long BytesSize;
        }
        #endregion
    }
}
