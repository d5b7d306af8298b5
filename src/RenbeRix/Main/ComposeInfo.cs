/*
 * Holds three strings, to, cc and bcc, which the constructor sets and public fields expose.
 */
using System.Web;

namespace RenbeRix.Main
{
	public class ComposeInfo
	{
		public string to;
		public string cc;
		public string bcc;

		public ComposeInfo(string to, string cc, string bcc)
		{
			this.to = to;
			this.cc = cc;
			this.bcc = bcc;
		}
	}
}
