/*
 * Numeric codes matching the DNS wire values that DnsAnswer, DnsHeader and DnsQuery cast to and
 * from raw packet fields.
 */
namespace EvbeDex.ZallaLio.DnsLookupLib
{
	public enum DnsClass
	{
		IN = 0x01,
		CS = 0x02,
		CH = 0x03,
		HS = 0x04
	}

	public enum DnsOpCode
	{
		Query = 0,
		IQuery = 1,
		Status = 2
	}

	public enum DnsResponseCode
	{
		NoError = 0,
		FormatError = 1,
		ServerFailure = 2,
		NameError = 3,
		NotImplemented = 4,
		Refused = 5
	}

	public enum ResourceRecordType
	{
		A = 1,
		NS = 2,
		MD = 3,
		MF = 4,
		CName = 5,
		SOA = 6,
		MB = 7,
		MG = 8,
		MR = 9,
		NULL = 10,
		WKS = 11,
		PTR = 12,
		HINFO = 13,
		MINFO = 14,
		MX = 15,
		TXT = 16
	}

	public enum QueryType
	{
		A = 1,
		NS = 2,
		MD = 3,
		MF = 4,
		CName = 5,
		SOA = 6,
		MB = 7,
		MG = 8,
		MR = 9,
		NULL = 10,
		WKS = 11,
		PTR = 12,
		HINFO = 13,
		MINFO = 14,
		MX = 15,
		TXT = 16,
		/// <summary>
		/// These four codes are valid only as query types, so ResourceRecordType lacks them.
		/// </summary>
		AXFR = 252,
		MAILB = 253,
		MAILA = 254,
		ALL = 255
	}
}
