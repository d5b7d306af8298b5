using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The IMail members of the domain administration pages, over the domain in the mail store.
	/// </summary>
	public partial class Mail
	{
		/// <summary>
		/// Drops the domain's saved global address list so that it is built again from the users.
		/// </summary>
		public void InvalidateDomainGAL(string sessionStr, string domainName)
		{
			CheckSession(sessionStr);
			GetDomain(domainName).InvalidateGAL();
		}

		/// <summary>
		/// The domain's aliases whose names match the search string (all for an empty one), with
		/// their targets and flags. The store keeps no disposable aliases.
		/// </summary>
		public List<AliasGridInfo> SearchAliases(string sessionStr, string domainName, string searchString)
		{
			CheckSession(sessionStr);
			List<AliasGridInfo> result = new List<AliasGridInfo>();
			foreach (Alias alias in GetDomain(domainName).ListAlias(searchString ?? string.Empty))
			{
				if (!alias.IsLoaded)
					alias.Load();
				result.Add(new AliasGridInfo
				{
					Name = alias.Name,
					Targets = alias.AliasTargetList,
					ShowInGal = !alias.HideFromGAL,
					ShowInXmpp = alias.EnableForXmpp,
					InternalOnly = alias.InternalOnly,
					IncludeAllDomainUsers = alias.IncludeAllDomainUsers,
					IsDisposable = false
				});
			}
			return result;
		}

		/// <summary>
		/// How many users all domains of the server hold (the licence's user limit counts them).
		/// </summary>
		public int GetTotalServerUsers(string sessionStr)
		{
			CheckSession(sessionStr);
			return mailman.UserCount;
		}
	}
}
