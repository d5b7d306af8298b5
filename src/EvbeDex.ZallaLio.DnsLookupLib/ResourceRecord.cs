/*
 * Holds one parsed record's name, type and class, plus, for non-query entries, its TTL and where
 * its data sits; the data stays in the packet bytes.
 */
namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// The resource record structure.
	/// </summary>
	public class ResourceRecord
	{
		public string name = "";
		public ResourceRecordType type = ResourceRecordType.A;
		public DnsClass classification = DnsClass.IN;

		public int ttl = 0;
		/// <summary>
		/// Offset into the whole packet array; stays 0 for query entries.
		/// </summary>
		public int rDataIndex = 0;
		public int rDataLength = 0;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ResourceRecord()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ResourceRecord(string name, int ttl, ResourceRecordType type, DnsClass classification)
		{
			this.name = name;
			this.ttl = ttl;
			this.type = type;
			this.classification = classification;
		}
	}
}
