/*
 * Turns a numeric spam weight into a level name ("none", "low", "medium" or "high") and a content
 * filter action. Thresholds come from the global spam settings, or from a domain's own settings
 * when overrides are allowed and active. GetSpamAction takes the action from the user's settings
 * first, then the domain's, then the global ones. The ranDomainFilter and ranGlobalFilter flags
 * are passed by reference: once an action is chosen at the domain or global level its flag stays
 * set, and a later call with that flag set returns null for that level.
 */
using EvbeDex.ZallaLio.MailStore;
using System.Net.Sockets;
using EvbeDex.ZallaLio.Common.Settings;
using EvbeDex.ZallaLio.Common.Definitions;
using ContentFilters = ZallaLio.Config.ContentFilters;

namespace EvbeDex.ZallaLio.MailStore
{
    public class Spam
    {
        /// <summary>
        /// Fetched once when the class is first used; all three methods read settings through it.
        /// </summary>
        public static Mailman mailman = Mailman.Get();

        /// <summary>
        /// Domain values are used only when the global setting allows domain overrides and the
        /// domain has its override switched on. A null domain gets the global values.
        /// </summary>
        public static void GetSpamThresholds(Domain domain, out int spamLevelHighWeight, out int spamLevelMedWeight, out int spamLevelLowWeight)
        {
            if (mailman.settings.SpamCheckSettings.spamCheckAllowDomainOverride && domain != null && domain.settings.spamCheckOverrideActive)
            {
                spamLevelHighWeight = domain.settings.spamLevelHighWeight;
                spamLevelMedWeight = domain.settings.spamLevelMedWeight;
                spamLevelLowWeight = domain.settings.spamLevelLowWeight;
            }
            else
            {
                spamLevelHighWeight = mailman.settings.SpamCheckSettings.spamLevelHighWeight;
                spamLevelMedWeight = mailman.settings.SpamCheckSettings.spamLevelMedWeight;
                spamLevelLowWeight = mailman.settings.SpamCheckSettings.spamLevelLowWeight;
            }
        }

        /// <summary>
        /// Always compares against the global thresholds, ignoring any domain override. It leaves
        /// spamLevel untouched when the weight is below the low threshold. Example: with high 30,
        /// medium 20 and low 10, a weight of 25 gives "medium", and a weight of 5 keeps the
        /// caller's value.
        /// </summary>
        public static void GetSpamLevel(int spamWeight, ref string spamLevel)
        {
            if (spamWeight >= mailman.settings.SpamCheckSettings.spamLevelHighWeight)
                spamLevel = "high";
            else if (spamWeight >= mailman.settings.SpamCheckSettings.spamLevelMedWeight)
                spamLevel = "medium";
            else if (spamWeight >= mailman.settings.SpamCheckSettings.spamLevelLowWeight)
                spamLevel = "low";
        }

        public static ContentFilters.ContentFilterAction2 GetSpamAction(User user, Domain domain, int spamWeight, ref bool ranDomainFilter, ref bool ranGlobalFilter, ref string spamLevel)
        {
            // Both branches below overwrite these int.MaxValue start values before any comparison.
            int spamLevelHighWeight = int.MaxValue;
            int spamLevelMedWeight = int.MaxValue;
            int spamLevelLowWeight = int.MaxValue;
            ContentFilters.ContentFilterAction2 action = null;

            // Reset here so that a weight below every threshold reports "none" with a null action.
            spamLevel = "none";

            if (mailman.settings.SpamCheckSettings.spamCheckAllowDomainOverride && domain != null
                && domain.settings.spamCheckOverrideActive)
            {
                spamLevelHighWeight = domain.settings.spamLevelHighWeight;
                spamLevelMedWeight = domain.settings.spamLevelMedWeight;
                spamLevelLowWeight = domain.settings.spamLevelLowWeight;
            }
            else
            {
                spamLevelHighWeight = mailman.settings.SpamCheckSettings.spamLevelHighWeight;
                spamLevelMedWeight = mailman.settings.SpamCheckSettings.spamLevelMedWeight;
                spamLevelLowWeight = mailman.settings.SpamCheckSettings.spamLevelLowWeight;
            }

            // If the users has their own custom spam settings, use them
            // Otherwise check the domain settings for a custom spam settings, falling back on the system defaults
            if (user != null && mailman.settings.SpamCheckSettings.spamCheckAllowUserOverride && user.Settings.spamCheckOverrideActive)
            {
                // User actions are paired with the domain or global thresholds chosen above. No
                // ran flag is read or set, so this level can fire on every call.
                if (spamWeight >= spamLevelHighWeight)
                {
                    spamLevel = "high";
                    action = user.Settings.spamLevelHighAction;
                }
                else if (spamWeight >= spamLevelMedWeight)
                {
                    spamLevel = "medium";
                    action = user.Settings.spamLevelMedAction;
                }
                else if (spamWeight >= spamLevelLowWeight)
                {
                    spamLevel = "low";
                    action = user.Settings.spamLevelLowAction;
                }
            }
            else if (domain != null && mailman.settings.SpamCheckSettings.spamCheckAllowDomainOverride && domain.settings.spamCheckOverrideActive)
            {
                // Once a domain action has fired, later calls with this flag set return null. The
                // global level is not tried instead, because it sits in a later else branch.
                if (!ranDomainFilter)
                {
                    ranDomainFilter = true;

                    if (spamWeight >= spamLevelHighWeight)
                    {
                        spamLevel = "high";
                        action = domain.settings.spamLevelHighAction;
                    }
                    else if (spamWeight >= spamLevelMedWeight)
                    {
                        spamLevel = "medium";
                        action = domain.settings.spamLevelMedAction;
                    }
                    else if (spamWeight >= spamLevelLowWeight)
                    {
                        spamLevel = "low";
                        action = domain.settings.spamLevelLowAction;
                    }

                    // The flag is cleared again when nothing actionable was found, such as a
                    // weight below the low threshold or an action of type None, so a later call
                    // may still run the domain level.
                    if (action == null || action.type == ContentFilters.ContentFilterActionType2.None)
                        ranDomainFilter = false;
                }
            }
            else if (!ranGlobalFilter)
            {
                // Reached only when neither the user override nor the domain override applies; it
                // uses the same set-then-clear pattern as the domain flag.
                ranGlobalFilter = true;

                if (spamWeight >= spamLevelHighWeight)
                {
                    spamLevel = "high";
                    action = mailman.settings.SpamCheckSettings.spamLevelHighAction;
                }
                else if (spamWeight >= spamLevelMedWeight)
                {
                    spamLevel = "medium";
                    action = mailman.settings.SpamCheckSettings.spamLevelMedAction;
                }
                else if (spamWeight >= spamLevelLowWeight)
                {
                    spamLevel = "low";
                    action = mailman.settings.SpamCheckSettings.spamLevelLowAction;
                }

                if (action == null || action.type == ContentFilters.ContentFilterActionType2.None)
                    ranGlobalFilter = false;
            }
            return action;
        }
    }
}
