/*
 * Runs a rate-limited connectivity check that alternates between an ICMP ping and an HTTP GET
 * against one mail host, and reports the result as a status string. Start attaches a repeating
 * 30-second timer that clears a shared cooldown flag. DoCheck sets that flag, so any further calls
 * before the next tick return an empty string. Without Start the flag is never cleared after the
 * first check.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Timers;

namespace CyrenClient
{
    public static class NetworkTest
    {
        private static Timer retry = new Timer(30000);
        private static bool cooldown = false;
        /// <summary>
        /// A value of 0 selects the ping and 1 selects the HTTP GET; DoCheck flips it after each
        /// check.
        /// </summary>
        private static int type = 0;

        public static void Start()
        {
            retry.Elapsed += Retry_Elapsed;
            retry.Start();
        }

        private static void Retry_Elapsed(object sender, ElapsedEventArgs e)
        {
            cooldown = false;
        }

        public static string DoCheck()
        {
            if (cooldown)
            {
                // The empty string marks a skipped check, which is distinct from both result
                // strings.
                return "";
            }

            cooldown = true;
            bool result = false;

            if (type == 0)
            {
                result = PingHost("mail.provider.example");
                type = 1;
            }
            else if (type == 1)
            {
                result = HttpGetTest("http://mail.provider.example");
                type = 0;
            }

            if (!result)
            {
                return "Network Test: Failed";
            }
            else
            {
                return "Network Test: Success";
            }
        }

        public static bool PingHost (string nameOrAddress)
        {
            bool pingable = false;

            Ping pinger = new Ping();
            
            try
            {
                PingReply reply = pinger.Send(nameOrAddress);
                // Any non-Success status, such as a timeout, counts as unreachable.
                pingable = reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            return pingable;
        }

        public static bool HttpGetTest (string url)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                // The timeout is ten seconds, in milliseconds; a timeout throws, is caught below,
                // and yields false.
                httpWebRequest.Timeout = 10000;
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
