/*
 * Holds the domain name that GetPtrRecords reads from a PTR answer's data.
 */
namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// The record class.
	/// </summary>
	public class PtrRecord
    {
        public string domainName = "";

        public PtrRecord(string domainName)
        {
            this.domainName = domainName;
        }
    }
}
