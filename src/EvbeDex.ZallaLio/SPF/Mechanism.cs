/*
 * Mail Sender Policy Framework Lookup Class
 */

using System;
using System.Net;

using EvbeDex.DNS;
 
namespace EvbeDex.ZallaLio.SPF
{
    public class Mechanism
    {
        /// <summary>
        /// Parsed form of the ip field, created on first use by IpAddress; Reset clears it so each
        /// Match parses its own address.
        /// </summary>
        private IPAddress ipAddress = null;
        private IPAddress IpAddress
        {
            get
            {
                if (ipAddress == null)
                    ipAddress = IPAddress.Parse(ip);

                return ipAddress;
            }
        }

        /// <summary>
        /// Mechanism kind set by Parse; it stays Unknown until a keyword is recognised.
        /// </summary>
        public MechanismType type = MechanismType.Unknown;
        public string exceptionText = "";

        private string text = "";
        /// <summary>
        /// Client address of the current Match call; MatchPtr and MatchIp read it from here rather
        /// than from a parameter.
        /// </summary>
        private string ip = "";
        private string sender = "";
        private string domain = "";

        public MechanismResult result = MechanismResult.NotMatch;

        /// <summary>
        /// Qualifier taken from a leading +, -, ~ or ? character; Pass when none is given.
        /// </summary>
        public MechanismPrefix prefix = MechanismPrefix.Pass;

        /// <summary>
        /// Reads the qualifier and mechanism keyword, sets prefix and type, and writes any domain,
        /// address and prefix length it finds into the ref arguments, leaving them untouched when
        /// the text has none. It returns false for empty text, an unrecognised keyword, include
        /// without exactly one colon, and ip4 or ip6 with nothing after the keyword.
        /// </summary>
        public bool Parse(string text, ref string matchIP, ref string matchDomain, ref int cidr)
        {
            if (text.Length == 0)
                return false;

            if (text[0] == '+' || text[0] == '-' || text[0] == '~' || text[0] == '?')
            {
                switch (text[0])
                {
                    case '+': prefix = MechanismPrefix.Pass;     break;
                    case '-': prefix = MechanismPrefix.Fail;     break;
                    case '~': prefix = MechanismPrefix.SoftFail; break;
                    case '?': prefix = MechanismPrefix.Neutral;  break;
                    case ',': break;
                    default : break;
                }
                
                // The qualifier is stripped so the keyword checks below see the bare mechanism;
                // for example, -all becomes all with prefix Fail.
                text = text.Substring(1);
            }

            if (text.StartsWith("all"))
            {
                type = MechanismType.All;
                return true;
            }

            if (text.StartsWith("include"))
            {
                type = MechanismType.Include;
                // Splitting on colons must give exactly two parts, so include:example.com yields
                // example.com, while bare include or a domain with another colon fails.
                string[] vals = text.Split(new char[] {':'});
                if (vals.Length != 2)
                    return false;

                matchDomain = vals[1];

                return true;
            }

            // Only bare a, a:... or a/... count as the a mechanism, so other words beginning with
            // a fall through and end in false.
            if (text == "a" || text.StartsWith("a:") || text.StartsWith("a/"))
            {
                type = MechanismType.A;

                // Bare a keeps the matchDomain passed in by Match, which is the caller's domain;
                // longer text is split into a domain and a prefix length.
                if (text.Length > 1)
                    GetDomainSpecAndCIDR(text, ref matchDomain, ref cidr);

                return true;
            }

            if (text.StartsWith("mx"))
            {
                type = MechanismType.Mx;

                // Bare mx likewise keeps the caller's domain; anything after mx goes through the
                // same split as a.
                if (text.Length > 2)
                    GetDomainSpecAndCIDR(text, ref matchDomain, ref cidr);

                return true;
            }

            if (text.StartsWith("ptr"))
            {
                type = MechanismType.Ptr;

                // Text after the first colon becomes the domain; without a colon, the domain
                // passed in stays.
                int index = text.IndexOf(":");
                if (index != -1)
                    matchDomain = text.Substring(index + 1);

                return true;
            }

            if (text.StartsWith("ip4"))
            {
                type = MechanismType.Ip4;

                if (text.Length > 3)
                    GetIPAndCIDR(text, ref matchIP, ref cidr);
                else
                    return false;

                return true;
            }

            if (text.StartsWith("ip6"))
            {
                type = MechanismType.Ip6;

                if (text.Length > 3)
                    GetIPAndCIDR(text, ref matchIP, ref cidr);
                else
                    return false;
                return true;
            }

            if (text.StartsWith("exists"))
            {
                type = MechanismType.Exists;
                // Takes everything after the first seven characters, which is the text after
                // exists: in the exists:domain form.
                matchDomain = text.Substring(7);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Evaluates one mechanism string against a client ip by resetting state, parsing, and then
        /// running the matcher for the parsed type. A parse failure, and any exception thrown by a
        /// matcher such as a DNS lookup or IPAddress.Parse, comes back as MechanismResult.Exception
        /// with the reason in exceptionText. The qualifier is left in prefix for the caller to
        /// combine with the result.
        /// </summary>
        public MechanismResult Match(string ip, string sender, string domain, string mechStr)
        {
            Reset();

            text         = mechStr;
            this.ip      = ip;
            this.sender  = sender;
            this.domain  = domain;

            exceptionText = "";

            string parsedMatchIP = "";
            // Starts from the caller's domain, so mechanisms without an explicit domain, such as
            // bare a or mx, test that domain.
            string matchDomain = domain;
            // -1 marks that no prefix length was given; ip4 and ip6 turn it into 32 and 128, and
            // MatchIp treats it, like any value outside 1 to max-1, as a request for exact text
            // comparison.
            int cidr = -1;

            if (!Parse(mechStr, ref parsedMatchIP, ref matchDomain, ref cidr))
            {
                result = MechanismResult.Exception;
                exceptionText = string.Format("Failed to parse mechanism: '{0}'", mechStr);
                return result;
            }

            try
            {
                switch (type)
                {
                    case MechanismType.All:
                        result = MatchAll();
                        break;

                    case MechanismType.Include:
                        result = MatchInclude(matchDomain);
                        break;

                    case MechanismType.A:
                        result = MatchA(matchDomain, cidr);
                        break;

                    case MechanismType.Mx:
                        result = MatchMx(matchDomain, cidr);
                        break;

                    case MechanismType.Ptr:
                        result = MatchPtr(matchDomain);
                        break;

                    case MechanismType.Ip4:
                        result = MatchIp4(parsedMatchIP, cidr == -1 ? 32 : cidr);
                        break;

                    case MechanismType.Ip6:
                        result = MatchIp6(parsedMatchIP, cidr == -1 ? 128 : cidr);
                        break;

                    case MechanismType.Exists:
                        result = MatchExists(matchDomain);
                        break;

                    default:
                        exceptionText = "Unknown Mechanism";
                        result = MechanismResult.Exception;
                        break;
                }
            }
            catch (Exception ex)
            {
                exceptionText = ex.Message;
                result = MechanismResult.Exception;
            }

            return result;
        }

        private void Reset()
        {
            type    = MechanismType.Unknown;
            result  = MechanismResult.NotMatch;
            prefix  = MechanismPrefix.Pass;
            ipAddress = null;
        }

        public MechanismResult MatchAll()
        {
            return MechanismResult.Match;
        }

        public MechanismResult MatchInclude(string matchDomain)
        {
            return MechanismResult.NotMatch;
        }

        public MechanismResult MatchA(string matchDomain, int cidr)
        {
            // Each A record of the domain is compared with the client ip at the requested prefix
            // length; the first hit is a match.
            string[] IPs = ALookup.Lookup(matchDomain);
            foreach (string currIP in IPs)
            {
                if (MatchIp(currIP, cidr, 32))
                    return MechanismResult.Match;
            }

            return MechanismResult.NotMatch;
        }

        public MechanismResult MatchMx(string matchDomain, int cidr)
        {
            // Every address on every MX record is tested in turn; an empty record list gives
            // NotMatch.
            MXRecord[] mxRecords = MXLookup.Lookup(matchDomain);
            foreach (MXRecord mxr in mxRecords)
            {
                string[] IPs = mxr.IPs;
                foreach (string currIP in IPs)
                {
                    if (MatchIp(currIP, cidr, 32))
                        return MechanismResult.Match;
                }
            }

            return MechanismResult.NotMatch;
        }

        public MechanismResult MatchPtr(string matchDomain)
        {
            // Reverse-resolves the client ip; an empty host name means none was found.
            string hostName = PTRLookup.Lookup(ip);
            if (hostName.Length == 0)
                return MechanismResult.NotMatch;

            // The name counts only if its own A records include the client ip, tested by exact
            // string comparison in ValidateHostname.
            if (ValidateHostname(hostName, ip) == false)
                return MechanismResult.NotMatch;

            // The lowercased host name must equal the lowercased domain or end with it on a
            // label boundary.
            string lowerHost = hostName.ToLowerInvariant();
            string lowerDomain = matchDomain.ToLowerInvariant();
            // For domain example.com, both mail.example.com and example.com match, but
            // mailexample.com does not.
            if (lowerHost == lowerDomain || lowerHost.EndsWith("." + lowerDomain) == true)
                return MechanismResult.Match;
                
            return MechanismResult.NotMatch;
        }

        public MechanismResult MatchIp4(string matchIPStr, int cidr)
        {
            if (MatchIp(matchIPStr, cidr, 32))
                return MechanismResult.Match;

            return MechanismResult.NotMatch;
        }

        public MechanismResult MatchIp6(string matchIPStr, int cidr)
        {
            if (MatchIp(matchIPStr, cidr, 128))
                return MechanismResult.Match;

            return MechanismResult.NotMatch;
        }

        public MechanismResult MatchExists(string matchDomain)
        {
            string[] IPs = ALookup.Lookup(matchDomain);
            // Any A record at all for the domain counts as a match; the addresses themselves are
            // not compared.
            if (IPs.Length > 0)
                return MechanismResult.Match;
            else
                return MechanismResult.NotMatch;
        }

        /// <summary>
        /// Will verify if the hostname provided can be resolved to the provided ip
        /// </summary>
        /// <param name="hostName">The hostname to validate</param>
        /// <param name="ip">The ip to test</param>
        /// <returns>True if the hostname resolves to the ip, otherwise false</returns>
        private bool ValidateHostname(string hostName, string ip)
        {
            string[] hostnameRecords = ALookup.Lookup(hostName);
            for (int i = 0; i < hostnameRecords.Length; i++)
            {
                if (hostnameRecords[i] == ip)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Splits the text after a or mx into a domain and a prefix length. For a:example.com/24,
        /// the slash gives cidr 24 and the text between colon and slash gives example.com; for
        /// a/24, only cidr is set and matchDomain keeps its value. A second slash ends the first
        /// number, so /24//64 yields 24, and int.Parse throws on non-numeric text.
        /// </summary>
        private void GetDomainSpecAndCIDR(string text, ref string matchDomain, ref int cidr)
        {
            int indexOfForwardSlash = text.IndexOf('/');
            int indexOfColon        = text.IndexOf(':');

            if (indexOfForwardSlash != -1)
            {
                string cidrStr = text.Substring(indexOfForwardSlash + 1);
                int secondSlash = cidrStr.IndexOf('/');
                if (secondSlash != -1)
                    cidrStr = cidrStr.Substring(0, secondSlash);
                cidr = int.Parse(cidrStr);
            }

            if (indexOfColon != -1)
            {
                int colonIndex = indexOfColon + 1;
                // Without a slash, the domain runs to the end of the text.
                if (indexOfForwardSlash == -1)
                {
                    matchDomain = text.Substring(colonIndex);
                }
                else
                {
                    //If there is a cidr to the right of the colon
                    if (indexOfForwardSlash > colonIndex)
                    {
                        int lengthToSlash = indexOfForwardSlash - colonIndex;
                        matchDomain = text.Substring(colonIndex, lengthToSlash);
                    }
                }
            }
        }

        /// <summary>
        /// Same split as GetDomainSpecAndCIDR but for ip4 and ip6, and without the second-slash
        /// step. Only the first colon counts, so in an ip6 mechanism the colons inside the address
        /// stay part of matchIP: ip6:addr/64 gives addr and 64.
        /// </summary>
        private void GetIPAndCIDR(string text, ref string matchIP, ref int cidr)
        {
            int indexOfForwardSlash = text.IndexOf('/');
            int indexOfColon = text.IndexOf(':');

            if (indexOfForwardSlash != -1)
            {
                string cidrStr = text.Substring(indexOfForwardSlash + 1);
                cidr = int.Parse(cidrStr);
            }

            if (indexOfColon != -1)
            {
                int colonIndex = indexOfColon + 1;
                if (indexOfForwardSlash == -1)
                {
                    matchIP = text.Substring(colonIndex);
                }
                else
                {
                    //If there is a cidr to the right of the colon
                    if (indexOfForwardSlash > colonIndex)
                    {
                        int lengthToSlash = indexOfForwardSlash - colonIndex;
                        matchIP = text.Substring(colonIndex, lengthToSlash);
                    }
                }
            }
        }

        /// <summary>
        /// Compares the first cidr bits of matchIPStr and the client ip. A cidr of 0 or less, or of
        /// at least maxCIDR (32 for IPv4, 128 for IPv6), falls back to exact string equality, so
        /// the default full length compares the address texts. Addresses of different lengths, such
        /// as IPv4 against IPv6, never match.
        /// </summary>
        private bool MatchIp(string matchIPStr, int cidr, int maxCIDR)
        {
            if (cidr <= 0 || cidr >= maxCIDR)
            {
                return matchIPStr == ip;
            }

            IPAddress matchIP = IPAddress.Parse(matchIPStr);
            byte[] matchIPBytes = matchIP.GetAddressBytes();

            byte[] ipBytes = IpAddress.GetAddressBytes();

            if (matchIPBytes.Length != ipBytes.Length)
                return false;

            // Whole bytes are compared while at least 8 bits remain, and the leftover bits are
            // checked with a mask on the next byte. For cidr 20, bytes 0 and 1 must be equal (20
            // to 12 to 4); then 0xFF shifted left by 4 truncates to 0xF0, so only the top four
            // bits of byte 2 are compared.
            for (int i = 0; cidr > 0 && i < ipBytes.Length; i++)
            {
                if(cidr >= 8) //Operate on the whole byte
                {
                    if (ipBytes[i] != matchIPBytes[i])
                        return false;

                    cidr -= 8;
                }
                else //Operate on a part of the byte
                {
                    if(cidr == 0) //Shouldn't happen, but let's guard anyway
                        return true;

                    byte mask = 0xFF;
                    mask <<= (8 - cidr);

                    if((ipBytes[i] & mask) != (matchIPBytes[i] & mask))
                        return false;

                    return true;
                }
            }

            // Reached when cidr is a multiple of 8, for example 24 after three equal bytes.
            return true;
        }
    }
}
