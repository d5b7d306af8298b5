using System;
using EvbeDex.Libraries.DNS;

namespace EvbeDex.ZallaLio.SPF
{
    /// <summary>
    /// class embodying the Sender Rewriting Scheme, version 1
    /// </summary>
    public class SRS
    {
        private SRS() { }

        /// <summary>
        /// demangles a bounced email return path using SRS1 and SRS0 emails
        /// </summary>
        /// <param name="email">email address within the Return-Path header of the bounced email</param>
        /// <param name="thisDomainName"></param>
        /// <returns></returns>
        public static string UnWrapToBounce(string email, string thisDomainName)
        {
            SRS0 srs0 = new SRS0();
            SRS1 srs1 = new SRS1();

            #region SRS1
            if (srs1.Parse(email))
            {
                if (!srs1.ValidateHash())
                {
                    throw new Exception("BOUNCE FAILED VALIDATION on " + thisDomainName);
                }

                srs0.HHH = srs1.bHHH;
                srs0.OriginalSenderServer = srs1.OriginalSenderServer;
                srs0.OriginalSenderUser = srs1.OriginalSenderUser;
                srs0.SendingServer = srs1.bForwardingDomain;
                srs0.TT = srs1.bTT;

                return srs0.ToString();


            }
            #endregion
            #region SRS0
            else if (srs0.Parse(email))
            {

                if (!srs0.ValidateHash())
                {
                    throw new Exception("BOUNCE FAILED VALIDATION on " + thisDomainName);
                }

                return srs0.OriginalSenderUser + "@" + srs0.OriginalSenderServer;
            }
            #endregion

            // if neither SRS0 NOR SRS1, return nothing
            return "";
        }


        /// <summary>
        /// wraps up a mail envelope sender, used when the message is being forwarded to another user on this domain
        /// </summary>
        /// <param name="returnPath"></param>
        /// <param name="thisDomainName"></param>
        /// <returns></returns>
        public static string WrapToForward(string returnPath, string thisDomainName)
        {
            string returnVal = "";

            SRS0 srs0 = new SRS0();
            SRS1 srs1 = new SRS1();

            // if its an SRS0 (forwarded from a remote domain)
            if (srs0.Parse(returnPath))
            {
                returnVal = new SRS1()
                {
                    bForwardingDomain = srs0.SendingServer,
                    bHHH = srs0.HHH,
                    bTT = srs0.TT,
                    OriginalSenderServer = srs0.OriginalSenderServer,
                    OriginalSenderUser = srs0.OriginalSenderUser,
                    SendingServer = thisDomainName
                }.ToString();
            }
                // if its an SRS1 (we already know it was forwarded on this domain)
            else if (srs1.Parse(returnPath))
            {
                returnVal = new SRS1()
                {
                    bForwardingDomain = srs1.bForwardingDomain,
                    bHHH = srs1.bHHH,
                    bTT = srs1.bTT,
                    OriginalSenderServer = srs1.OriginalSenderServer,
                    OriginalSenderUser = srs1.OriginalSenderUser,
                    SendingServer = thisDomainName
                }.ToString();
            }
                // if its neither (ie an email address
            else if (returnPath.IndexOf("@") != -1)
            {
                returnVal = new SRS0()
                {
                    OriginalSenderServer = new Parts(returnPath).server,
                    OriginalSenderUser = new Parts(returnPath).user,
                    SendingServer = thisDomainName
                }.ToString();
            }

                // if its empty (don't rewrite)
            else
            {
                returnVal = "";
            }

            return returnVal;
        }


        #region child class: SRS0

        /// <summary>
        /// "First Degree" SRS Object embodying email addresses of the general form:
        /// <code>SRS0=HHH=TT=sendingDomain=senderUsername@sendingServer</code>
        /// </summary>
        public class SRS0
        {
            public string SRSVersion = "SRS0";
            public string HHH = "HHH";        // hash          
            public string TT = TimeStamp.Generate();  // timestamp    
            public string OriginalSenderServer;       // sender's domain 
            public string OriginalSenderUser;         // sender's name
            public string SendingServer;  // who is sending out the email with the envelope sender to ourselves?


            public string GenerateHash()
            {
                string val = "sgh" + TT + "sg," + OriginalSenderServer + OriginalSenderUser + SendingServer + " kjhg ";
                int a = val.GetHashCode();
                return Convert.ToBase64String(new byte[]
                                                  {
                                                      (byte) ((a & 0xff000000) >> 24),
                                                      (byte) ((a & 0x00ff0000) >> 16),
                                                      (byte) ((a & 0x0000ff00) >> 8),
                                                      (byte) ((a & 0x000000ff))
                                                  }).Substring(0, 4).Replace('=', 'A').Replace('/', 'B').
                    ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            }

            public bool ValidateHash()
            {
                string hash = GenerateHash();

                if (string.Compare(hash, HHH, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return TimeStamp.Validate(TT);
                }

                return false;
            }


            /// <summary>
            /// parse an encoded email address of the form: SRS0=HHH=TT=sendingDomain=senderUsername@sendingServer
            /// </summary>
            /// <param name="email"></param>
            /// <returns>true if success, false if parsing failed</returns>
            public bool Parse(string email)
            {
                if (email.StartsWith("SRS0="))
                {
                    string[] temp = email.Split(new char[] { '=' }, 5);

                    if (temp.Length != 5)
                    {
                        return false;
                    }

                    SRSVersion = temp[0];
                    HHH = temp[1];
                    TT = temp[2];
                    OriginalSenderServer = temp[3];
                    OriginalSenderUser = new Parts(temp[4]).user;
                    SendingServer = new Parts(temp[4]).server;
                    return true;
                }
                return false;
            }

            public override string ToString()
            {
                if (HHH == "HHH")
                {
                    HHH = GenerateHash();
                }
                return string.Format("{0}={1}={2}={3}={4}@{5}", SRSVersion, HHH, TT,
                                     OriginalSenderServer, OriginalSenderUser, SendingServer);
            }

            public Parts GetParts()
            {
                return new Parts(ToString());
            }

        }
        #endregion

        #region child class: SRS1
        /// <summary>
        /// "second degree" SRS object;  email addresses of the general form:
        /// SRS1=HHH=forwardingDomain==HHH=TT=sendingDomain=senderUsername@sendingServer
        /// </summary>
        public class SRS1
        {
            public string SRSVersion = "SRS1";
            public string HHH = "HHH";        // hash          

            public string bForwardingDomain = "";
            public string bHHH = "";
            public string bTT = TimeStamp.Generate();

            public string OriginalSenderServer;       // sender's domain 
            public string OriginalSenderUser;         // sender's name
            public string SendingServer;  // who is sending out the email with the envelope sender to ourselves?

            public string GenerateHash()
            {
                string val = "skjyh" + bTT + "sg," + bForwardingDomain + OriginalSenderServer + OriginalSenderUser + SendingServer + " kjhg ";
                int a = val.GetHashCode();

                return Convert.ToBase64String(new byte[]
                                                  {
                                                      (byte) ((a & 0xff000000) >> 24),
                                                      (byte) ((a & 0x00ff0000) >> 16),
                                                      (byte) ((a & 0x0000ff00) >> 8),
                                                      (byte) ((a & 0x000000ff))
                                                  }).Substring(0, 4).Replace('=', 'A').Replace('/', 'B').
                    ToUpper(System.Globalization.CultureInfo.InvariantCulture);
            }

            public bool ValidateHash()
            {
                string hash = GenerateHash();

                if (string.Compare(hash, HHH, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// parse an email address of the form: SRS1=HHH=forwardingDomain==HHH=TT=sendingDomain=senderUsername@sendingServer
            /// </summary>
            /// <param name="email"></param>
            /// <returns>true if success, false if some error resulted</returns>
            public bool Parse(string email)
            {
                if (email.StartsWith("SRS1="))
                {
                    string[] temp = email.Split(new char[] { '=' }, 8);

                    if (temp.Length != 8)
                    {
                        return false;
                    }

                    SRSVersion = temp[0];
                    HHH = temp[1];
                    bForwardingDomain = temp[2];
                    bHHH = temp[4];
                    bTT = temp[5];
                    OriginalSenderServer = temp[6];
                    OriginalSenderUser = new Parts(temp[7]).user;
                    SendingServer = new Parts(temp[7]).server;
                    return true;
                }
                return false;
            }

            public override string ToString()
            {
                if (HHH == "HHH")
                {
                    HHH = GenerateHash();
                }

                return string.Format("{0}={1}={2}=={3}={4}={5}={6}@{7}", SRSVersion, HHH, bForwardingDomain, bHHH, bTT, OriginalSenderServer, OriginalSenderUser, SendingServer);
            }

            public Parts GetParts()
            {
                return new Parts(ToString());
            }
        }
        #endregion

        #region child class: Parts

        /// <summary>
        /// class for decomposing email address into username and domains,
        /// can parse: username@domain, username%domain, or username/domain forms
        /// </summary>
        public class Parts
        {

            public string user;
            public string server;

            private readonly Char[] dividerChars = new char[] { '@', '%', '/' };

            /// <summary>
            /// construct a "parts" object from a string, assumes that the last "divider" between parts is the divider
            /// dividers are: @, /, and %
            /// </summary>
            /// <param name="s">email address</param>
            public Parts(string s)
            {
                int loc = -1;
                for (int i = 0; i < dividerChars.Length; i++)
                {
                    loc = s.LastIndexOf(dividerChars[i]);
                    if (loc != -1)
                    {
                        break;
                    }
                }

                if (loc == -1)
                {
                    user = server = "";
                }
                else
                {
                    user = s.Substring(0, loc);
                    server = s.Substring(loc + 1);
                }
            }


            public override string ToString()
            {
                return user + "@" + server;
            }

        }

        #endregion

        #region child class: TimeStamp

        private class TimeStamp
        {
            private TimeStamp() { }

            private static int GetCurrentTS()
            {
                DateTime currentTime = DateTime.UtcNow;
                return ((currentTime.Year * 366
                         + currentTime.DayOfYear + 124)
                         % 1024
                         ); // timestamp mod 1024
            }

            static string Base32Vals = "0123456789ACDEFHJKLMNPQRSTUVWXYZ";

            public static string Generate()
            {
                return ToBase32(GetCurrentTS());
            }

            public static bool Validate(string stamp)
            {
                int t1 = FromBase32(stamp);
                int t2 = GetCurrentTS();

                if (t2 < t1)
                {
                    t2 += 1024;
                }

                return (t2 - t1 < 4);
            }

            /// <summary>
            /// convert from the 0-1023 range to 10 bits
            /// </summary>
            /// <param name="val"></param>
            /// <returns></returns>
            private static string ToBase32(int val)
            {
                val = val % 1024;
                return "" + Base32Vals[val / 32] + Base32Vals[val % 32];
            }

            /// <summary>
            /// convert from the B32 representation to integer
            /// </summary>
            /// <param name="val">B32 encoded value</param>
            /// <returns>integer u</returns>
            private static int FromBase32(string val)
            {
                int i = Base32Vals.IndexOf(val[0]);
                int j = Base32Vals.IndexOf(val[1]);

                return i * 32 + j;
            }

        }
        #endregion

    }
}
