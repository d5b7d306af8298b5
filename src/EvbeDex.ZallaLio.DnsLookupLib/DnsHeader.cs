namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// Class used to define a dns header query or response.
	/// </summary>
	public class DnsHeader
	{
		const byte qrMask = 0x80;       //10000000
		const byte opCodeMask = 0x78;   //01111000
		const byte aaMask = 0x04;       //00000100
		const byte tcMask = 0x02;       //00000010
		const byte rdMask = 0x01;       //00000001

		const byte raMask = 0x80;       //10000000
		const byte zMask = 0x70;        //01110000
		const byte rCodeMask = 0x0f;    //00001111

		/// <summary>
		/// Gets a byte array of a standard dns query header.
		/// </summary>
		/// <param name="id">The id of the dns query.</param>
		/// <param name="qCount">The amount of queries in the query.</param>
		/// <returns>A byte array that encompasses a standard dns query header.</returns>
		public static byte[] GetStandardQueryHeaderBytes(int id, int qCount)
		{
			byte[] bytes = new byte[12];

			bytes[0] = (byte)(id >> 8);
			bytes[1] = (byte)id;

			//00000001
			bytes[2] = 0x01;

			//00000000
			bytes[3] = 0x00;

			bytes[4] = (byte)(qCount >> 8);
			bytes[5] = (byte)(qCount);

			for (int i = 6; i < 12; i++)
			{
				bytes[i] = 0x00;
			}

			return bytes;
		}

		/// <summary>
		/// Parses an array of bytes from a dns lookup answer and creates a Dns header
		/// based on that raw data.
		/// </summary>
		/// <param name="bytes">The raw dns answer bytes.  The header should only be
		/// the first 12 bytes of this.</param>
		/// <returns>A dns header object.  Returns null if there are not a minimum of
		/// 12 bytes to work with.</returns>
		public static DnsHeader Parse(byte[] bytes)
		{
			DnsHeader header = new DnsHeader();

			if (bytes.Length < 12)
			{
				return null;
			}

			int b = bytes[0];
			int c = bytes[1];

			header.id = (b << 8) + c;

			header.query = ((bytes[2] & qrMask) == qrMask);

			try
			{
				header.opcode = (DnsOpCode)((bytes[2] & opCodeMask) >> 3);
			}
			catch { }

			header.authoritativeAnswer = ((bytes[2] & aaMask) == aaMask);
			header.truncation = ((bytes[2] & tcMask) == tcMask);
			header.recursionDesired = ((bytes[2] & rdMask) == rdMask);
			header.recursionAvailable = ((bytes[3] & raMask) == raMask);

			try
			{
				header.responseCode = (DnsResponseCode)(bytes[3] & rCodeMask);
			}
			catch { }

			b = bytes[4];
			c = bytes[5];

			header.queryCount = (b << 8) + c;

			b = bytes[6];
			c = bytes[7];

			header.answerCount = (b << 8) + c;

			b = bytes[8];
			c = bytes[9];

			header.nameServerCount = (b << 8) + c;

			b = bytes[10];
			c = bytes[11];

			header.addtlRecordsCount = (b << 8) + c;

			return header;
		}

		public int id = 0;

		public bool query = true;
		public DnsOpCode opcode = DnsOpCode.Query;
		public bool authoritativeAnswer = false;
		public bool truncation = false;
		public bool recursionDesired = false;

		public bool recursionAvailable = false;
		public DnsResponseCode responseCode = DnsResponseCode.NoError;

		public int queryCount = 0;
		public int answerCount = 0;
		public int nameServerCount = 0;
		public int addtlRecordsCount = 0;
	}
}
