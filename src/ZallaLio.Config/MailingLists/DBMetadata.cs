using System;

namespace ZallaLio.Config.MailingLists
{
    /// <summary>
    /// The single row recording the schema version of a domain's mailing list database.
    /// </summary>
    [Serializable]
    public class DBMetadata
    {
        public int ID { get; set; }
        public int Version { get; set; }
    }
}
