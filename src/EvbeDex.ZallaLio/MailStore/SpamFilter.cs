/*
 * Pairs a spam check with its weight, keeping the check's own weight field in step with the
 * wrapper's, and sums the weights of the checks that failed.
 */
using System;
using EvbeDex.ZallaLio.Common.Settings;
using ZallaLio.Config.Spam;

namespace EvbeDex.ZallaLio.MailStore
{
    public class SpamFilter
    {
        public SpamCheck check;
        private int weight;
        public int Weight { get { return this.weight; } set { if (this.check != null) { this.check.weight = value; } this.weight = value; } }

        public SpamFilter(SpamCheck check, int weight) { this.check = check; this.weight = weight; this.check.weight = weight; }

        /// <summary>
        /// Names match case-insensitively after trimming. Each failed name adds the weight of only
        /// the first matching check, and a repeated failed name counts again. Example: failed names
        /// {"rbl", "RBL"} with RBL weighted 5 give 10.
        /// </summary>
        public static int GetSpamWeight(SpamFilter[] checks, string[] failedChecks)
        {
            int spamWeight = 0;
            string compareName = "";

            for (int i = 0; i < failedChecks.Length; i++)
            {
                compareName = failedChecks[i].Trim().ToUpperInvariant();
                for (int j = 0; j < checks.Length; j++)
                    if (checks[j].check.name.Trim().ToUpperInvariant() == compareName)
                    {
                        spamWeight += checks[j].weight;
                        break;
                    }
            }

            return spamWeight;
        }
    }
}
