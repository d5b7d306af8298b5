using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EvbeDex.Common.Text;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config;
using ZallaLio.Config.Searching;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The webmail pages' members: a user's saved advanced searches, kept beside the user's mailbox
	/// files in advancedSearches.xml, one search element an id; the user's acquaintances.
	/// </summary>
	public partial class Mail
	{
		/// <summary>
		/// The addresses a user wrote to: the To, Cc and Bcc of the messages in the user's Sent
		/// Items, one entry an address (source "sentitem", id the address in lower case), less those
		/// the user removed (acquaintancesRemoved.txt beside the mailbox files), with the filter
		/// text in the address or name, sorted by "EmailAddress", "DisplayAs" or "Source" (" desc").
		/// </summary>
		private static List<BasicUserEmailDataWithSource> WebmailAcquaintances(string domain, string username, string filter, string sortString)
		{
			string removedFile = WebmailRemovedFile(domain, username);
			HashSet<string> removed = new HashSet<string>(File.Exists(removedFile) ? File.ReadAllLines(removedFile) : new string[0], StringComparer.OrdinalIgnoreCase);
			Dictionary<string, BasicUserEmailDataWithSource> found = new Dictionary<string, BasicUserEmailDataWithSource>(StringComparer.OrdinalIgnoreCase);
			Mailbox sent = FoldersGetManager(username + "@" + domain).GetMailbox("Sent Items");
			if (sent != null)
				foreach (MailMessage message in sent.MessageArr)
					foreach (string field in new[] { "to", "cc", "bcc" })
						foreach (EmailAddress address in EmailParser.GetEmailAddressesFromString(message.Header[field]))
							if (!string.IsNullOrEmpty(address.Address) && !found.ContainsKey(address.Address) && !removed.Contains(address.Address))
								found[address.Address] = new BasicUserEmailDataWithSource { EmailAddress = address.Address, DisplayAs = address.Name ?? "", ID = address.Address.ToLowerInvariant(), Source = "sentitem" };

			IEnumerable<BasicUserEmailDataWithSource> list = found.Values.Where(a => string.IsNullOrEmpty(filter)
				|| a.EmailAddress.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0 || a.DisplayAs.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
			string[] sort = (sortString ?? "").Split(' ');
			Func<BasicUserEmailDataWithSource, string> key = a => sort[0] == "DisplayAs" ? a.DisplayAs : sort[0] == "Source" ? a.Source : a.EmailAddress;
			list = sort.Length > 1 && sort[1].Equals("desc", StringComparison.OrdinalIgnoreCase) ? list.OrderByDescending(key, StringComparer.OrdinalIgnoreCase) : list.OrderBy(key, StringComparer.OrdinalIgnoreCase);
			return list.ToList();
		}

		private static string WebmailRemovedFile(string domain, string username)
		{
			GetUser(username + "@" + domain);
			return Path.Combine(GetDomain(domain).GetUserDirectory(username), "acquaintancesRemoved.txt");
		}

		/// <summary>
		/// The rows low to high (by position) of the sorted list, and how many there are in all.
		/// </summary>
		private static AcquaintanceInfo WebmailAcquaintancePage(string domain, string username, int high, int low, string filter, string sortString)
		{
			List<BasicUserEmailDataWithSource> all = WebmailAcquaintances(domain, username, filter, sortString);
			return new AcquaintanceInfo { ResultList = all.Skip(low).Take(Math.Max(0, high - low + 1)).ToList(), TotalCount = all.Count, LastUpdate = DateTime.UtcNow };
		}

		/// <summary>
		/// The ids from start to end (either order) of the sorted list, or all of them.
		/// </summary>
		private static List<string> WebmailAcquaintanceIds(string domain, string username, string start, string end, bool all, string filter, string sortString)
		{
			List<string> ids = WebmailAcquaintances(domain, username, filter, sortString).Select(a => a.ID).ToList();
			int first = ids.IndexOf(start), last = ids.IndexOf(end);
			if (all)
				return ids;
			if (first < 0 || last < 0)
				return new List<string>();
			return ids.GetRange(Math.Min(first, last), Math.Abs(last - first) + 1);
		}

		private static void WebmailRemoveAcquaintances(string domain, string username, List<string> ids)
		{
			File.AppendAllLines(WebmailRemovedFile(domain, username), ids);
		}

		public void SaveAdvancedSearch(string sessionStr, string domain, string username, AdvancedSearch search)
		{
			CheckSession(sessionStr);
			GetUser(username + "@" + domain);
			string directory = GetDomain(domain).GetUserDirectory(username);
			string file = Path.Combine(directory, "advancedSearches.xml");
			XElement root = File.Exists(file) ? XElement.Load(file) : new XElement("advancedSearches");
			root.Elements("search").Where(e => (string)e.Attribute("id") == search.Id).Remove();
			root.Add(new XElement("search", new XAttribute("id", search.Id), new XAttribute("name", search.DisplayName ?? ""),
				new XAttribute("section", search.Section), new XElement("query", search.SearchQuery ?? ""),
				search.SearchCriteriaMap.Select(c => new XElement("criterion", new XAttribute("key", c.Key), new XAttribute("value", c.Value ?? "")))));
			Directory.CreateDirectory(directory);
			root.Save(file + ".tmp");
			DataManager.CommitTempFile(file + ".tmp", file + ".bak", file);
		}
	}
}
