namespace EvbeDex.ZallaLio.DnsLookupLib
{
	/// <summary>
	/// Txt recrd.
	/// </summary>
	public class TxtRecord
	{
		public string[] textArr;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TxtRecord(string[] textArr)
		{
			this.textArr = textArr;
		}
	}
}
