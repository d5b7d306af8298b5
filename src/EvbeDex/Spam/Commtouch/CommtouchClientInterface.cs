using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ZallaLio.Config.Spam;

namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// Has a message scanned by the engine in CyrenClient, through CommtouchDaemon.
    /// </summary>
    public class CommtouchClientInterface
    {
        /// <summary>
        /// Longer than CyrenClient's own limit, after which it answers "took too long" itself.
        /// </summary>
        private const int ScanTimeout = 10000;

        /// <summary>
        /// The engine is given the connecting address and client name from the top Received header
        /// (the one this server wrote) and the domain of the first local, else remote, recipient.
        /// settings gives the weight of the spam level.
        /// </summary>
        public CommtouchMessageResult ProcessMessage(string messagePath, string[] localRecipients, string[] remoteRecipients, CommtouchSettings settings)
        {
            CommtouchMessageResult result = new CommtouchMessageResult();
            List<string> headers = new List<string>();
            List<string> body = new List<string>();
            try
            {
                List<string> part = headers;
                foreach (string line in File.ReadLines(messagePath))
                {
                    if (part == headers && line.Length == 0)
                    {
                        part = body;
                    }
                    else
                    {
                        part.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorText = "Unable to read message: " + ex.Message;
                return result;
            }

            string received = headers.Find(h => h.StartsWith("Received:", StringComparison.OrdinalIgnoreCase)) ?? "";
            Match from = Regex.Match(received, @"from\s+(\S+)[^\[]*\[([^\]]+)\]", RegexOptions.IgnoreCase);
            string recipient = localRecipients != null && localRecipients.Length > 0 ? localRecipients[0]
                : remoteRecipients != null && remoteRecipients.Length > 0 ? remoteRecipients[0] : "";
            string domain = recipient.Substring(recipient.IndexOf('@') + 1);

            string reply = CommtouchDaemon.Instance.Scan(Guid.NewGuid().ToString("N"), from.Groups[2].Value, from.Groups[1].Value, domain,
                headers.ToArray(), body.ToArray(), ScanTimeout);
            if (reply == null)
            {
                result.Error = true;
                result.ErrorText = "No answer from CyrenClient.";
                return result;
            }
            if (reply.StartsWith("e10"))
            {
                result.Error = true;
                result.ErrorText = reply.Substring(3);
                return result;
            }

            // as|~-|av|~-|refid|~-|flags
            string[] fields = reply.Substring(3).Split(new string[] { "|~-|" }, StringSplitOptions.None);
            result.AntiSpamLevel = (CommtouchAntiSpamLevel)int.Parse(fields[0]);
            result.AntiVirusLevel = (CommtouchAntiVirusLevel)int.Parse(fields[1]);
            result.RefID = fields[2];
            result.Flags = int.Parse(fields[3]);
            switch (result.AntiSpamLevel)
            {
                case CommtouchAntiSpamLevel.None:
                    result.Weight = settings.NoneWeight;
                    break;
                case CommtouchAntiSpamLevel.Suspect:
                    result.Weight = settings.SuspectWeight;
                    break;
                case CommtouchAntiSpamLevel.Bulk:
                    result.Weight = settings.BulkWeight;
                    break;
                case CommtouchAntiSpamLevel.Confirmed:
                    result.Weight = settings.ConfirmedWeight;
                    break;
                default:
                    result.Weight = settings.UnknownWeight;
                    break;
            }
            return result;
        }
    }
}
