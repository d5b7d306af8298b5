using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Services;
using System.Web.UI;
using EvbeDex;
using RenbeRix.HelperClasses.Users;
using ah = ZallaLio.Common.AddressHelper;
using System.Text;
using System.Reflection;

using RenbeRix.HelperClasses;
using EvbeDex.Common.Attributes;

using Config = System.Configuration.ConfigurationManager;
using System.Web.Script.Services;
using EvbeDex.HyperControls;

namespace RenbeRix.Services
{
    /// <summary>
    /// For accessing Hyper* web controls
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [GenerateScriptType(typeof(SuperHyperData))]
    [ScriptService]
    [WebServiceNoDocument]
    public class svcHyperComplete : WebService
    {
        private string CreateLogString(MethodBase method, List<string> arguments)
        {
            string argumentString = ListToString(arguments.ToArray());
            // A null method gives an empty string rather than a partial entry.
            if (method != null)
                return this.GetType().Name + " - " + method.Name + ": " + argumentString;
            else
                return "";
        }

        private string ListToString(string[] items)
        {
            if (items != null)
            {
                StringBuilder result = new StringBuilder("(");
                // Every item is followed by ", ", so ["a","b"] becomes "(a, b, )".
                foreach (string s in items)
                    result.Append(s + ", ");
                result.Append(")");
                return result.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Gets the autocomplete or similar data for the given key and text.
        /// </summary>
        /// <param name="key">Request key indicating what data to get ("emailaddresses" or "mobilemail").</param>
        /// <param name="text">Text to find suggestions for. Usually this can be an empty string or null, which requests the default suggestions.</param>
        /// <returns>List of data items as strings</returns>
        [WebMethod(true)]
        public List<string> GetData(string key, string text)
        {
            // Keys are matched regardless of case, and any unrecognised key returns null.
            switch (key.ToLowerInvariant())
            {
                case "emailaddresses":
                    return GetEmailAddressData(text);

                case "mobilemail":
                    // For the mobile form, empty or whitespace-only text returns null instead of
                    // default suggestions.
                    if (!string.IsNullOrEmpty((text ?? "").Trim()))
                    {
                        List<string> emailData = GetEmailAddressData(text);
                        if (emailData != null)
                        {
                            return emailData.Select(add => new ah(add.IndexOf('<') >= 0 && add.LastIndexOf('>') > add.IndexOf('<') ? add.ToString().Substring(add.IndexOf('<') + 1, add.LastIndexOf('>') - add.IndexOf('<') - 1) : add)).Select(p => p.Email.ToString() + ";").ToList();
                        }
                        return null;
                    }
                    return null;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets email address autocomplete data for the given text
        /// </summary>
        /// <param name="text">Text to find suggestions for. Usually this can be an empty string or null, which requests the default suggestions.</param>
        /// <returns>List of email addresses</returns>
        private List<string> GetEmailAddressData(string text)
        {
            // Must be logged in
            if (Global.CurrentUser == null)
                return null;

            // Get the matched text value and trim white space
            text = text ?? "";
            int spliti = text.LastIndexOfAny(EmailAddressSeparators) + 1;
            string searchText = ((spliti > 0) ? text.Substring(spliti, text.Length - spliti) : text).ToLowerInvariant().Trim();

            // If no match text remains, there are no matching results
            if (searchText.Length == 0)
                return null;

            List<ZallaLio.Config.BasicUserEmailData> basicUserEmailDatas = UserCache.GetAutoCompleteData(Global.CurrentUser);

            Dictionary<string, string> allEmailAddresses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (ZallaLio.Config.BasicUserEmailData basicUserEmailData in basicUserEmailDatas)
            {
                string emailAddress = (basicUserEmailData.EmailAddress ?? "").Trim();
                string displayAs = (basicUserEmailData.DisplayAs ?? "").Trim();
                // Addresses are compared case-insensitively. An address already stored with a
                // display name keeps it. One stored with an empty name can be overwritten by a
                // later entry that has a name.
                bool displayIsDupe = allEmailAddresses.ContainsKey(emailAddress) ? allEmailAddresses[emailAddress].HasValue() : false;
                // The loop stops once more than 29 addresses are collected, so at most 30
                // suggestions are returned.
                if (!emailAddress.IsNullOrEmpty() && !displayIsDupe)
                {
                    // If this address or the display name starts with the given text put into list
                    if (emailAddress.StartsWithInvariant(searchText)
                    || (displayAs.HasValue() && displayAs.StartsWithInvariant(searchText))
                    || (displayAs.HasValue() && displayAs.ContainsInvariant(" " + searchText)))
                    {
                        // A display name matches at its start or at the start of any later
                        // space-separated word. For example, "lee" matches "Ann Lee".
                        allEmailAddresses[emailAddress] = displayAs;
                    }

                    // Limit number of email address suggestions
                    if (allEmailAddresses.Count > 29)
                        break;
                }
            }

            List<string> realDisplayAddresses = new List<string>();

            List<string> sortedEmails = new List<string>(allEmailAddresses.Keys);
            // The list is ordered by address, not by display name.
            sortedEmails.Sort();

            foreach (string email in sortedEmails)
            {
                string realDisplayName = allEmailAddresses[email];
                if (realDisplayName.HasValue())
                {
                    realDisplayAddresses.Add(string.Format("\"{1}\" <{0}>", email, realDisplayName));
                }
                else
                {
                    realDisplayAddresses.Add(email);
                }
            }

            return realDisplayAddresses;
        }

        private static readonly char[] EmailAddressSeparators = new char[] { ',', ';' };
    }
}
