// The instant-messaging server replacement's remote object: the IInstantMessenger members the web
// interface calls, over domains, users and groups kept in memory from the calls it gets.

using System;
using System.Collections.Generic;
using System.Linq;

namespace RemoteIMInterface
{
	public class InstantMessenger : MarshalByRefObject, IInstantMessenger
	{
		private readonly Dictionary<string, DomainSettings> domains = new Dictionary<string, DomainSettings>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, UserSettings> userSettings = new Dictionary<string, UserSettings>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Group> groups = new Dictionary<string, Group>(StringComparer.OrdinalIgnoreCase);
		private readonly HashSet<string> sessions = new HashSet<string>();
		private bool running = true;

		// One object serves every client for as long as the program runs.
		public override object InitializeLifetimeService()
		{
			return null;
		}

		// No key is issued for this replacement.
		public bool IsKeyValid(string key) { return false; }

		public bool IsSessionValid(string sessionStr) { lock (sessions) return sessions.Contains(sessionStr); }

		public string InitializeSession()
		{
			string session = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
			lock (sessions) sessions.Add(session);
			return session;
		}

		public Credential GetCredentials() { return new Credential(); }

		public bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword) { return false; }

		public void Start(string sessionStr) { running = true; }
		public void Stop(string sessionStr) { running = false; }
		public bool IsRunning(string sessionStr) { return running; }

		public Domain[] GetDomains(string sessionStr) { return GetDomains(sessionStr, ""); }

		public Domain[] GetDomains(string sessionStr, string searchStr)
		{
			lock (this)
				return domains.Keys.Where(name => name.IndexOf(searchStr ?? "", StringComparison.OrdinalIgnoreCase) >= 0).Select(name => new Domain { name = name }).ToArray();
		}

		public Domain AddDomain(string sessionStr, Domain domain, DomainSettings domainSettings)
		{
			lock (this)
			{
				if (domains.ContainsKey(domain.name))
					throw new Exception("The domain '" + domain.name + "' already exists.");
				domains[domain.name] = domainSettings ?? new DomainSettings();
				return domain;
			}
		}

		public void DeleteDomain(string sessionStr, string domainName)
		{
			lock (this)
			{
				CheckDomain(domainName);
				domains.Remove(domainName);
				foreach (string address in users.Keys.Concat(groups.Keys).Where(a => DomainOf(a) == domainName.ToLowerInvariant()).ToList())
				{
					users.Remove(address);
					userSettings.Remove(address);
					groups.Remove(address);
				}
			}
		}

		public DomainSettings GetDomainSettings(string sessionStr, string domainName)
		{
			lock (this)
			{
				CheckDomain(domainName);
				return domains[domainName];
			}
		}

		public void SetDomainSettings(string sessionStr, string domainName, DomainSettings settings)
		{
			lock (this)
			{
				CheckDomain(domainName);
				domains[domainName] = settings;
			}
		}

		public User[] GetUsers(string sessionStr, string domainName)
		{
			lock (this)
			{
				CheckDomain(domainName);
				return users.Values.Where(u => string.Equals(u.domainName, domainName, StringComparison.OrdinalIgnoreCase)).ToArray();
			}
		}

		// A domain nobody added has no groups yet.
		public Group[] GetGroups(string sessionStr, string domainName)
		{
			lock (this)
				return groups.Values.Where(g => string.Equals(g.domainName, domainName, StringComparison.OrdinalIgnoreCase)).ToArray();
		}

		// Sign-in needs the web interface's cipher, which this replacement doesn't have.
		public User Login(string initializationStr, byte[] emailAddress, byte[] password)
		{
			throw new NotSupportedException("Login is not offered by this replacement.");
		}

		public User GetUser(string sessionStr, string emailAddress)
		{
			lock (this)
			{
				User user;
				if (!users.TryGetValue(emailAddress, out user))
					throw new Exception("The user '" + emailAddress + "' does not exist.");
				return user;
			}
		}

		public User AddUser(string sessionStr, User user)
		{
			lock (this)
			{
				CheckNewAddress(user.domainName, user.EmailAddress);
				users[user.EmailAddress] = user;
				userSettings[user.EmailAddress] = new UserSettings();
				return user;
			}
		}

		public void UpdateUser(string sessionStr, User user)
		{
			lock (this)
			{
				GetUser(sessionStr, user.EmailAddress);
				users[user.EmailAddress] = user;
			}
		}

		public void DeleteUser(string sessionStr, string emailAddress)
		{
			lock (this)
			{
				GetUser(sessionStr, emailAddress);
				users.Remove(emailAddress);
				userSettings.Remove(emailAddress);
			}
		}

		public UserSettings GetUserSettings(string sessionStr, string emailAddress)
		{
			lock (this)
			{
				GetUser(sessionStr, emailAddress);
				return userSettings[emailAddress];
			}
		}

		public void SetUserSettings(string sessionStr, string emailAddress, UserSettings settings)
		{
			lock (this)
			{
				GetUser(sessionStr, emailAddress);
				userSettings[emailAddress] = settings;
			}
		}

		public Group GetGroup(string sessionStr, string emailAddress)
		{
			lock (this)
			{
				Group group;
				if (!groups.TryGetValue(emailAddress, out group))
					throw new Exception("The group '" + emailAddress + "' does not exist.");
				return group;
			}
		}

		public Group AddGroup(string sessionStr, Group group)
		{
			lock (this)
			{
				string address = group.name + "@" + group.domainName;
				CheckNewAddress(group.domainName, address);
				groups[address] = group;
				return group;
			}
		}

		public void UpdateGroup(string sessionStr, Group group)
		{
			lock (this)
			{
				string address = group.name + "@" + group.domainName;
				GetGroup(sessionStr, address);
				groups[address] = group;
			}
		}

		public void DeleteGroup(string sessionStr, string emailAddress)
		{
			lock (this)
			{
				GetGroup(sessionStr, emailAddress);
				groups.Remove(emailAddress);
			}
		}

		private void CheckDomain(string domainName)
		{
			if (domainName == null || !domains.ContainsKey(domainName))
				throw new Exception("The domain '" + domainName + "' does not exist.");
		}

		private void CheckNewAddress(string domainName, string address)
		{
			CheckDomain(domainName);
			if (users.ContainsKey(address) || groups.ContainsKey(address))
				throw new Exception("The address is taken: " + address);
		}

		private static string DomainOf(string address)
		{
			return address.Substring(address.IndexOf('@') + 1).ToLowerInvariant();
		}
	}
}
