namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
    /// <summary>
    /// The place of an IP address as read from a GeoIP city database.
    /// </summary>
    public class Location
    {
        public string countryCode;
        public string countryName;
        public string region;
        public string city;
        public string postalCode;
        public double latitude;
        public double longitude;
        public int dma_code;
        public int area_code;
    }
}
