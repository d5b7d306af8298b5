using System;
using System.Net;

using EvbeDex.ZallaLio.Mime;
using EvbeDex.ZallaLio.Net;

namespace EvbeDex.ZallaLio.MailStore
{
	public class SpamAnalyzer
	{
		
        private MimeReader message = null;
        private string sendersIp = "";
        private string swappedIp = "";

        /// <summary>
        /// Open an existing mime message to analzye
        /// </summary>
        /// <param name="message"></param>
        public SpamAnalyzer(MimeReader message)
        {
            this.message = message;

            sendersIp = message.Header.SendersIP;
        }//--------------------------------------------------------------------

        /// <summary>
        /// Check the sender's IP against the provided IP4r list.
        /// See http://www.checkip4r.com and http://www.spamcop.net/bl.shtml
        /// </summary>
        /// <param name="listUrl"></param>
        /// <returns></returns>
        public bool IsInIp4rList(string listUrl)
        {
            try
            {
                // The reversed address is computed once and cached, so checking several lists
                // reuses it; an empty cache means it has not been computed yet.
                if (swappedIp.Length == 0)
                {
                    swappedIp = SwapIP(sendersIp);
                }

                string ip4rDns = string.Format("{0}.{1}", swappedIp, listUrl);

                IPHostEntry entry = Dns.GetHostByName(ip4rDns);

                // Only a reply in 127.x.x.x counts as listed; any other answer, or none, is
                // treated as not listed.
                if (entry.AddressList.Length > 0 &&
                    entry.AddressList[0].ToString().StartsWith("127"))
                {
                    // it's blacklisted
                    return true;
                }
            }
            catch
            {
                // not in the list
            }

            return false;
        }//--------------------------------------------------------------------

        /// <summary>
        /// Check the sender's IP address to see if they have valid reverse DNS.
        /// </summary>
        /// <returns>bool</returns>
        public bool HasValidReverseDns()
        {
            string ip = sendersIp;

            // Anything that is not dotted four-part text is given the benefit of the doubt and
            // passes.
            if (ip.Split('.').Length != 4)
            {
                return true;
            }

            IPHostEntry entry;

            try
            {
                entry = Dns.Resolve(sendersIp);

                // When resolution gives back the bare address as the host name, no reverse name
                // exists.
                if (entry.HostName == sendersIp)
                {
                    return false;
                }
            }
            catch
            {
            }

            return true;
        }//--------------------------------------------------------------------

        /// <summary>
        /// Swaps an IP address 55.44.33.22 becomes 22.33.44.55.
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        private string SwapIP(string ip)
        {
            string[] parts = ip.Split('.');

            if (parts.Length != 4)
            {
                throw new Exception("Bad ip");
            }

            return string.Format("{0}.{1}.{2}.{3}", parts[3], parts[2], parts[1], parts[0]);
        }//--------------------------------------------------------------------

	}//------------------------------------------------------------------------
}//----------------------------------------------------------------------------
