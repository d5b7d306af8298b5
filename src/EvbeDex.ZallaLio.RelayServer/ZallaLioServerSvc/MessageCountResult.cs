using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc
{
    /// <summary>
    /// Answer of svcServerAdmin.GetSpoolMessageCount.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class MessageCountResult
    {
        public int messageCount;
    }
}
