using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Thread and message counts of one statistics sample or of an average over samples, as
    /// Servers.GetStats fills them into a ServerStatInfoGroup.
    /// </summary>
    [Serializable]
    public class ServerStatInfo
    {
        public int ImapThreadCount;
        public int PopThreadCount;
        public int PopRetThreadCount;
        public int RelayThreadCount;
        public int SmtpThreadCount;
        public int LDAP_ThreadCount;
        public int SpoolMessageCount;
        public int DeliveryCount;
        public int SpamLowCount;
        public int SpamMediumCount;
        public int SpamHighCount;
        public int SpamCount;

    	public int LDAPThreadCount { get { return LDAP_ThreadCount; } set { LDAP_ThreadCount = value; } }
    }
}
