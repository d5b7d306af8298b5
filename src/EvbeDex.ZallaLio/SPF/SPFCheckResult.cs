using EvbeDex.Libraries.DNS;

namespace EvbeDex.ZallaLio.SPF
{
	/// <summary>
	/// encapsulates the result of an SPF check
	/// </summary>
	public class SPFCheckResult
	{
		public SPFCheckResultType type = SPFCheckResultType.None;
		public string explanation = "";
	}
}
