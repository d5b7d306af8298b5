using System.Net.Sockets;

using System.Runtime.Remoting;

using EvbeDex.Standards;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Spam check that queries an IP4R lookup domain
	/// </summary>
	public class Ip4rLookup : SpamCheck
    {
        public string lookupDomain = "";

        public Ip4rLookup(string name, string lookupDomain, string description) : base(name, description)
        {
            this.lookupDomain = lookupDomain;
        }

    }
}
