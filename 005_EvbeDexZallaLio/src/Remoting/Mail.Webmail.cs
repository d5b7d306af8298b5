using System.IO;
using System.Linq;
using System.Xml.Linq;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.Config.Searching;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The webmail pages' members: a user's saved advanced searches, kept beside the user's mailbox
	/// files in advancedSearches.xml, one search element an id.
	/// </summary>
	public partial class Mail
	{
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
