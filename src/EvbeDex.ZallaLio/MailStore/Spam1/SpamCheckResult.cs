using System.Collections.Generic;
using System.Net.Mail;

using EvbeDex.Common.Collections.Generic;
using EvbeDex.Common.Cryptography;
using EvbeDex.Common.Data;
using EvbeDex.Common.Events;
using EvbeDex.Common.Extensions.Strings;
using EvbeDex.Common.Server;
using EvbeDex.Common.Text;
using EvbeDex.Config;
using EvbeDex.Spam;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
	#region Class SpamCheckResult

	/// <summary>
	/// Contains the result of a spam check.
	/// </summary>
	public class SpamCheckResult
	{
		/// <summary>
		/// The name of the spam assessor
		/// </summary>
		public string name = "";
		/// <summary>
		/// The result of the spam assessment.
		/// </summary>
		public string result = "";
		/// <summary>
		/// The raw details sent back by the spam assessor. 
		/// </summary>
		public string details = "";
		/// <summary>
		/// A collection of detail lines.
		/// </summary>
		public List<string> LineDetails;
		/// <summary>
		/// Extra spam headers contained by the spam check.
		/// </summary>
		public Dictionary<string, string> CustomSpamHeaders;

		/// <summary>
		/// Both collections start empty and never null, so callers can add to them straight away.
		/// </summary>
		public SpamCheckResult(string name, string result)
		{
			// The name and result are stored as given, with no checks.
			this.name = name;
			this.result = result;
			this.LineDetails = new List<string>();
			this.CustomSpamHeaders = new Dictionary<string, string>();
		}

	}
	#endregion Class SpamCheckResult
}
