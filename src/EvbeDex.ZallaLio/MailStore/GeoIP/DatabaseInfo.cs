namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
    /// <summary>
    /// The edition codes of GeoIP database files and the information text found at the end of a
    /// file.
    /// </summary>
    public class DatabaseInfo
    {
        public const int COUNTRY_EDITION = 1;
        public const int REGION_EDITION_REV0 = 7;
        public const int REGION_EDITION_REV1 = 3;
        public const int CITY_EDITION_REV0 = 6;
        public const int CITY_EDITION_REV1 = 2;
        public const int ORG_EDITION = 5;
        public const int ISP_EDITION = 4;
        public const int PROXY_EDITION = 8;
        public const int ASNUM_EDITION = 9;
        public const int NETSPEED_EDITION = 10;

        private readonly string info;

        public DatabaseInfo(string info)
        {
            this.info = info;
        }

        public override string ToString()
        {
            return info;
        }
    }
}
