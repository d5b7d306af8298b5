using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Delivery;
using ZallaLio.Config.MailingLists;
using ZallaLio.Config.Security;
using ZallaLio.Config.Sharing;
using ZallaLio.Config.Signatures;
using ZallaLio.Config.Spam;
using EvbeDex.Common;
using EvbeDex.Events;
using EvbeDex.MailSigning;
using EvbeDex.ZallaLio.MailStore.Calendaring;
using EvbeDex.ZallaLio.MailStore.MailingLists;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;
using EvbeDex.ZallaLio.MailStore.Signatures;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// This is a private domain that is set up for incoming/outgoing email.
	/// </summary>
	public class Domain
	{
		/// <summary>
		/// The domain name.
		/// </summary>
		/// <remarks>
		/// Is always stored in lower case (eg domain.com).
		/// </remarks>
		public string name;

		/// <summary>
		/// Path to the directory where this domain's information is stored.
		/// This information includes, but is not limited to:  addresses, aliases, users and settings.
		/// </summary>
		public string directory;

		/// <summary>
		/// Keep track of whether all users have been loaded
		/// </summary>
		public bool allUsersLoaded;

		/// <summary>
		/// Keep track of whether all aliases have been loaded
		/// </summary>
		public bool allAliasesLoaded;

		/// <summary>
		/// Lookup of users by User.GetHashKey. userList holds the same User objects in insertion
		/// order and feeds UsersArr. RegisterUser and DeleteUser change the two together, and the
		/// constructor fills them from the account list without loading the users.
		/// </summary>
		private Dictionary<string, User> usersDict = new Dictionary<string, User>();
		private List<User> userList = new List<User>();

		/// <summary>
		/// Alias lookup by key, paired with aliasList in the same way as the user collections;
		/// AddAlias and DeleteAlias keep the two in step.
		/// </summary>
		private Dictionary<string, Alias> aliasDict = new Dictionary<string, Alias>();
		private List<Alias> aliasList = new List<Alias>();

		/// <summary>
		/// Mailing list managers keyed by MailingListManager.GetHashKey. The constructor fills this
		/// from the mailinglist.db repository rather than from the account list, and UpdateList
		/// re-keys an entry when a list's address changes.
		/// </summary>
		private readonly Dictionary<string, MailingListManager> listDict = new Dictionary<string, MailingListManager>();

		/// <summary>
		/// Guards mailboxManagerInfoList and the reading and writing of domain.cfg, so a size
		/// update and a save cannot interleave.
		/// </summary>
		private object mailboxManagerInfoListLockObj = new object();
		/// <summary>
		/// Per-account statistics objects keyed by UserStatItem.GetHashKey. userStatList, declared
		/// further down, holds the same items for enumeration, and both are changed only under
		/// userStatsLockObj.
		/// </summary>
		private Dictionary<string, UserStatItem> userStatDict = new Dictionary<string, UserStatItem>();
		private object usersLock = new object();
		/// <summary>
		/// Guards settings loading and saving; the StatManager property also uses it for its
		/// one-time creation.
		/// </summary>
		private object domainSettingsLockObj = new object();
		/// <summary>
		/// Taken when users, aliases or lists are added or removed, around account list searches,
		/// and during the GAL reconcile step.
		/// </summary>
		private object addressesLockObj = new object();
		/// <summary>
		/// Serializes AddStat and WriteStats, so a frame cannot be moved to pastStatsFrameList
		/// while another thread adds to it.
		/// </summary>
		private object statsLockObj = new object();
		/// <summary>
		/// Guards userStatDict and userStatList.
		/// </summary>
		private object userStatsLockObj = new object();
		/// <summary>
		/// Set once LoadAllStatEntities has created a stat item for every known account and stat
		/// folder. Nothing here clears it, so accounts created later get an item only through
		/// GetUserStatItem.
		/// </summary>
		private bool allStatEntitiesLoaded;

		/// <summary>
		/// Throttling of outgoing messages for the domain
		/// </summary>
		public ThrottleWatcher throttleWatcher_MessagesOut = new ThrottleWatcher();

		/// <summary>
		/// Throttling of outgoing bandwidth for the domain
		/// </summary>
		public ThrottleWatcher throttleWatcher_BandwidthOut = new ThrottleWatcher();

		/// <summary>
		/// Throttling of incoming bounces for the domain
		/// </summary>
		public ThrottleWatcher throttleWatcher_BouncesIn = new ThrottleWatcher();

		/// <summary>
		/// The list of users in the domain
		/// </summary>
		public User[] UsersArr
		{
			// Loads every user the first time it is read, then returns a copy of userList. Callers
			// can therefore enumerate while users are added or removed without touching the live
			// list.
			get
			{
				if (!allUsersLoaded)
					LoadAllUsers();

				return userList.ToArray();
			}
		}

		/// <summary>
		/// Returns the number of users in the domain
		/// </summary>
		public int UserCount
		{
			// Counts registered users straight from userList without forcing them to load, so it
			// is cheap even before UsersArr has been read.
			get { return userList.Count; }
		}

		/// <summary>
		/// The list of aliases in the domain
		/// </summary>
		public Alias[] AliasArr
		{
			get
			{
				// Same pattern as UsersArr: the first read loads every alias, and later reads only
				// copy the list.
				if (!allAliasesLoaded)
					LoadAllAliases();

				return aliasList.ToArray();
			}
		}

		/// <summary>
		/// Returns the number of aliases in the domain
		/// </summary>
		public int AliasCount
		{
			// Counts registered aliases without loading them.
			get { return aliasList.Count; }
		}

		/// <summary>
		/// Returns the list of mailing lists in the domain.  Only use to enumerate lists.
		/// </summary>
		public Dictionary<string, MailingListManager> ListDict
		{
			// Returns the live dictionary, not a copy. Adding or removing entries through it
			// bypasses addressesLockObj and the account list.
			get { return listDict; }
		}

		/// <summary>
		/// Returns the number of mailing lists in the domain
		/// </summary>
		public int MailingListCount
		{
			get { return listDict.Count; }
		}

		/// <summary>
		/// The file path to this domain
		/// </summary>
		public string Path
		{
			set { directory = value; }
			get { return directory; }
		}

		private long size;

		/// <summary>
		/// How much space this domain takes up on disk.
		/// </summary>
		public long Size
		{
			// Byte total of the tracked mailbox sizes. UpdateMailboxManagerSize and DeleteUser
			// recalculate it, and LoadConfig reads it back from domain.cfg, leaving -1 when the
			// file could not be read.
			get { return size; }
		}

		/// <summary>
		/// Gets the main domain admin email address
		/// </summary>
		public string MainDomainAdminEmail
		{
			get
			{
				string username = settings.mainDomainAdmin.Trim();

				if (username.Length == 0)
					return "";
				else
					return string.Format("{0}@{1}", username, name);
			}
		}

		/// <summary>
		/// Gets the domain catch all address
		/// </summary>
		public string CatchAllAddress
		{
			get
			{
				// Same construction as MainDomainAdminEmail for the catch-all user. A blank
				// setting returns the trimmed empty string rather than a bare @domain.
				string catchAll = settings.catchAll.Trim();

				if (catchAll.Length > 0)
					catchAll = string.Format("{0}@{1}", catchAll, name);

				return catchAll;
			}
		}

		// The various settings this domain can have
		/// <summary>
		/// Domain settings
		/// </summary>
		public DomainSettings settings = new DomainSettings();

		/// <summary>
		/// Size and alert flag per mailbox. Entries added by UpdateMailboxManagerSize use the
		/// lower-cased user name. SaveConfig persists the list in domain.cfg, and
		/// mailboxManagerInfoListLockObj guards it.
		/// </summary>
		private List<MailboxManagerInfo> mailboxManagerInfoList = new List<MailboxManagerInfo>();

		private string AccountListXmlPath
		{
			// The account list file in the domain directory. Every method here that changes
			// AccountList saves to this path right after the change.
			get { return System.IO.Path.Combine(directory, "accountList.xml"); }
		}
		/// <summary>
		/// Set by the constructor. The AccountList property reads it through
		/// DataManager.GetAccountList only when it is still null.
		/// </summary>
		private AccountList accountList;
		/// <summary>
		/// Gets the account list object
		/// </summary>
		public AccountList AccountList
		{
			get
			{
				if (accountList == null)
				{
					accountList = DataManager.GetAccountList(directory);
				}

				return accountList;
			}
		}

		private UserGroupCollection userGroups;

		public UserGroupCollection UserGroups
		{
			get
			{
				// Read from the domain directory on first use. SaveUserGroupCollection writes it
				// back only if it has been read.
				if (userGroups == null)
				{
					userGroups = DataManager.GetUserGroupCollection(directory);
				}

				return userGroups;
			}
		}

		/// <summary>
		/// Saves the user group settings file
		/// </summary>
		public void SaveUserGroupCollection()
		{
			// Nothing is written when the collection was never read, since no change could have
			// been made through UserGroups.
			if (userGroups != null)
			{
				DataManager.Save(userGroups, directory);
			}
		}

		private DomainResourceCollection domainResources;

		/// <summary>
		/// The domain's resources (rooms, equipment), read from its domainResources.xml on first use.
		/// </summary>
		public DomainResourceCollection DomainResources
		{
			get
			{
				// Loaded once on first read and kept for the life of this object, so later changes
				// to the file are not picked up.
				if (domainResources == null)
					domainResources = DomainResourceCollection.Load(directory);
				return domainResources;
			}
		}

		/// <summary>
		/// Object that mangages the domain statistics file
		/// </summary>
		public DomainStatManager StatManager
		{
			get
			{
				// Double-checked creation. The unlocked test keeps later reads cheap, and the test
				// inside the lock makes sure only one DomainStatManager is built for the
				// directory.
				if (statManager == null)
				{
					lock (domainSettingsLockObj)
					{
						if (statManager == null)
							statManager = new DomainStatManager(directory);
					}
				}

				return statManager;
			}
		}

		private DomainStatManager statManager;

		/// <summary>
		/// The past stats frames that this domain currently is holding.
		/// </summary>
		public List<DomainStatsFrame> pastStatsFrameList = new List<DomainStatsFrame>();

		/// <summary>
		/// The statistics frame being filled now. A frame is identified by year, month and slot,
		/// and HandleFrameTransition replaces it when the clock moves on. The constructor sets it,
		/// and AddStat relies on it being non-null.
		/// </summary>
		private DomainStatsFrame currentStatsFrame;

		/// <summary>
		/// Whether we have stats to write, or not
		/// </summary>
		public bool statsPending;

		/// <summary>
		/// Parsed RSA key used for signing. The getter builds it once from the PEM text in
		/// settings.domainKeysSettings.privateKey and keeps it.
		/// </summary>
		private RSACryptoServiceProvider _rsaKey;
		private object _rsaKeyLockObj = new object();
		/// <summary>
		/// RSACryptoServiceProvider for the domainKey privateKey
		/// </summary>
		public RSACryptoServiceProvider RsaKey
		{
			get
			{
				// The lock makes the null test, the parse and the assignment one step. A blank
				// private key leaves the field null, so every later read tries again and returns
				// null until a key is stored.
				lock (_rsaKeyLockObj)
				{
					if (_rsaKey == null)
					{
						string privateKey = settings.domainKeysSettings.privateKey.Trim();

						if (privateKey.Length > 0)
						{
							_rsaKey = PemHelper.GetPrivateRsaKeyFromPem(privateKey);
						}
					}
					return _rsaKey;
				}
			}
			set
			{
				lock (_rsaKeyLockObj)
				{
					// Replacing the key object is how a caller brings the cache in step with a new
					// PEM value, because the getter does not reparse once a key is held.
					_rsaKey = value;
				}
			}
		}

		/// <summary>
		/// Adds a stat to the user
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="type"></param>
		/// <param name="addAmount"></param>
		public void AddUserStat(string userName, UserStatType type, int addAmount)
		{
			// Names that are not a current user, alias or list are counted under the shared _other
			// entry, which is why AddUser, AddAlias and AddList refuse that name. A stat for a
			// name that was deleted, for example, lands in _other.
			string name = userName;

			if (!CheckNameExists(name))
			{
				name = "_other";
			}

			UserStatItem item = GetUserStatItem(name);
			item.AddStat(type, addAmount);
		}

		/// <summary>
		/// Returns the matching user stat item for the name provided - creates the matching stat item if it doesn't exist
		/// </summary>
		/// <param name="userName"></param>
		/// <returns></returns>
		public UserStatItem GetUserStatItem(string userName)
		{
			// Looks up or creates the item under userStatsLockObj, so two threads asking for the
			// same new name get the same object. A new item keeps its files under the domain's
			// Stats folder and is also appended to userStatList, which WriteUserStats and
			// CleanUserStatFiles walk.
			UserStatItem item = null;
			string key = UserStatItem.GetHashKey(userName);

			lock (userStatsLockObj)
			{
				if (userStatDict.ContainsKey(key))
				{
					item = userStatDict[key];
				}
				else
				{
					StatAccountType statOwnerType;

					// Determine the owner type for the stat file
					statOwnerType = GetStatAccountType(userName);
					item = new UserStatItem(key, System.IO.Path.Combine(directory, "Stats"), statOwnerType);
					userStatDict.Add(key, item);
					userStatList.Add(item);
				}
			}

			return item;
		}

		/// <summary>
		/// Classifies a name by the collection that holds it, checking users, then aliases, then
		/// lists. The first match wins, and no match gives Unknown.
		/// </summary>
		private StatAccountType GetStatAccountType(string name)
		{
			if (usersDict.ContainsKey(User.GetHashKey(name))) return StatAccountType.User;
			if (aliasDict.ContainsKey(Alias.GetHashKey(name))) return StatAccountType.Alias;
			if (listDict.ContainsKey(MailingListManager.GetHashKey(name))) return StatAccountType.List;
			return StatAccountType.Unknown;
		}

		/// <summary>
		/// Determines if the name given is known within the domain currently
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		private bool CheckNameExists(string name)
		{
			// Uses the same three checks, in the same order, as GetStatAccountType; AddUserStat
			// relies on the result to decide whether to fall back to _other.
			if (usersDict.ContainsKey(User.GetHashKey(name))) return true;
			if (aliasDict.ContainsKey(Alias.GetHashKey(name))) return true;
			if (listDict.ContainsKey(MailingListManager.GetHashKey(name))) return true;
			return false;
		}

		/// <summary>
		/// Adds a stat of the given type to the current frame.
		/// </summary>
		public void AddStat(DomainStatType type, int addAmount)
		{
			// Frame rollover and the addition share one lock, so no amount can land in a frame
			// after it has been moved to the past list.
			lock (statsLockObj)
			{
				HandleFrameTransition();
				currentStatsFrame.AddStat(type, addAmount);
				statsPending = true;
			}
		}

		/// <summary>
		/// Handles tranistioning between current and past stats frames.
		/// </summary>
		private void HandleFrameTransition()
		{
			// All parts come from UTC, so slot boundaries do not shift with local daylight-saving
			// changes.
			DateTime time = DateTime.UtcNow;
			int curYear = time.Year;
			int curMonth = time.Month;
			// DomainStatManager computes the slot from day, hour and minute, so two times in the
			// same slot map to one frame. Month and year are compared separately because the same
			// slot value recurs in every month.
			int curSlot = DomainStatManager.CalculateSlotOffset(time.Day, time.Hour, time.Minute);

			// A change in any of the three parts closes the current frame and starts a fresh one
			// for the new slot. Only a frame holding stats is queued for writing.
			if (currentStatsFrame.slot != curSlot
				|| currentStatsFrame.month != curMonth
				|| currentStatsFrame.year != curYear
				)
			{
				// We are in a new slot since the last time we checked!
				if (currentStatsFrame.hasStats)
				{
					// Only record non empty frames
					pastStatsFrameList.Add(currentStatsFrame);
				}

				// Start new frame
				currentStatsFrame = new DomainStatsFrame(curYear, curMonth, curSlot);
			}
		}

		/// <summary>
		/// Records the pending stat values to disk.
		/// </summary>
		public void WriteStats()
		{
			// No reason for locking here, can cause contention and really no chance that this will
			// cause race conditions
			if (!statsPending)
			{
				return;
			}

			lock (statsLockObj)
			{
				// The frame still in progress is queued too, so its stats reach disk with this
				// write. The queue is then emptied and the pending flag cleared, both under the
				// same lock.
				if (currentStatsFrame.hasStats)
				{
					// Only record non empty frames
					pastStatsFrameList.Add(currentStatsFrame);
				}

				StatManager.WriteStats(pastStatsFrameList);
				pastStatsFrameList.Clear();
				statsPending = false;
			}
		}

		/// <summary>
		/// Records each pending user stat to the correct disk location
		/// </summary>
		public void WriteUserStats()
		{
			// Walks every item under the lock and writes only those with pending values. Nothing
			// in this file removes items from userStatList, so the walk covers every name that
			// ever got an item.
			lock (userStatsLockObj)
			{
				foreach (UserStatItem item in userStatList)
				{
					if (item.StatsPending)
					{
						item.WriteStats();
					}
				}
			}
		}

		private List<UserStatItem> userStatList = new List<UserStatItem>();
		/// <summary>
		/// List of stat objects for the domain
		/// </summary>
		public UserStatItem[] GetUserStatItems()
		{
			UserStatItem[] itemArr;

			// Load all stat entities in case a new user was created
			LoadAllStatEntities();

			// The returned array is a snapshot; items added later by GetUserStatItem are not in
			// it.
			lock (userStatsLockObj)
			{
				itemArr = userStatList.ToArray();
			}

			return itemArr;
		}

		/// <summary>
		/// Checks to see if the email address specified is actually a mailing list
		/// </summary>
		/// <param name="userName">the user to check</param>
		/// <returns></returns>
		public bool IsMailingList(string userName)
		{
			// Hashes the name with the list key function, so the check follows the case folding of
			// MailingListManager.GetHashKey.
			string key = MailingListManager.GetHashKey(userName);

			return listDict.ContainsKey(key);
		}

		/// <summary>
		/// To load stat entities for the domain that don't exist.  IE. Users that are created for the first time won't have a stat
		/// file created until they send or receive email; we need to load the entity anyway so we can sum the size of all the
		/// account stat files.
		/// </summary>
		public void LoadAllStatEntities()
		{
			// The unlocked test covers the common case. The second test inside the lock stops two
			// callers from both building items.
			if (!allStatEntitiesLoaded)
			{
				// Takes userList as it stands without loading users, since only names are needed.
				// AliasArr, by contrast, loads every alias on first use, and this happens before
				// userStatsLockObj is taken.
				User[] users = userList.ToArray();
				Alias[] aliases = AliasArr;

				lock (userStatsLockObj)
				{
					if (!allStatEntitiesLoaded)
					{
						string statDir = System.IO.Path.Combine(directory, "Stats");

						// Load non existant user stats
						foreach (User user in users)
						{
							// An existing item is kept, so stats already gathered for a name are
							// not replaced. Only missing names get a fresh item of the matching
							// account type.
							string key = UserStatItem.GetHashKey(user.UserName);

							if (!userStatDict.ContainsKey(key))
							{
								UserStatItem item = new UserStatItem(key, statDir, StatAccountType.User);
								userStatDict[key] = item;
								userStatList.Add(item);
							}
						}

						// Load non existant alias stats
						foreach (Alias alias in aliases)
						{
							string key = UserStatItem.GetHashKey(alias.Name);

							if (!userStatDict.ContainsKey(key))
							{
								UserStatItem item = new UserStatItem(key, statDir, StatAccountType.Alias);
								userStatDict[key] = item;
								userStatList.Add(item);
							}
						}

						// Load non existant list stats
						foreach (MailingListManager managerInfo in listDict.Values)
						{
							// Lists are keyed by the ListAddress stored on each manager's list.
							string key = UserStatItem.GetHashKey(managerInfo.List.ListAddress);

							if (!userStatDict.ContainsKey(key))
							{
								UserStatItem item = new UserStatItem(key, statDir, StatAccountType.List);
								userStatDict[key] = item;
								userStatList.Add(item);
							}
						}

						// Load any stat folders that don't have an actual account (none before the
						// domain's first statistics are written)
						string[] statFolders = Directory.Exists(statDir) ? Directory.GetDirectories(statDir) : new string[0];
						foreach (string statFolder in statFolders)
						{
							// The last path part, the folder name, is hashed and used as the stat
							// key. Folders whose key already has an item are skipped, so only
							// folders with no matching account get an item of type Unknown. A path
							// with no separator or an empty last part is ignored.
							int index = statFolder.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
							if (index != -1)
							{
								string key = statFolder.Substring(index + 1);
								if (key.Length > 0)
								{
									string itemKey = UserStatItem.GetHashKey(key);
									if (!userStatDict.ContainsKey(itemKey))
									{
										UserStatItem item = new UserStatItem(itemKey, statDir, StatAccountType.Unknown);
										userStatDict[itemKey] = item;
										userStatList.Add(item);
									}
								}
							}
						}

						// Set only after all four passes. If an exception occurs part-way, the
						// flag stays false and the next call retries; items already added stay,
						// and the key checks skip them.
						allStatEntitiesLoaded = true;
					}
				}
			}
		}

		/// <summary>
		/// Checks each user stat for stats to zip or delete based on config settings.
		/// </summary>
		/// <param name="deletionCutoffDate"></param>
		/// <param name="zipCutoffDate"></param>
		public void CleanUserStatFiles(DateTime deletionCutoffDate, DateTime zipCutoffDate)
		{
			// Runs under userStatsLockObj, so no item can be added while cleaning. Accounts that
			// have no item yet, because neither GetUserStatItem nor LoadAllStatEntities has run
			// for them, are not cleaned.
			lock (userStatsLockObj)
			{
				foreach (UserStatItem item in userStatList)
				{
					item.StatManager.CleanStatFiles(deletionCutoffDate, zipCutoffDate);
				}
			}
		}

		/// <summary>
		/// Last time a usage event fired, keyed by the mailbox name as passed in, or by the fixed
		/// ~~~~domain key for the whole-domain event. It limits each to at most one event every
		/// four hours.
		/// </summary>
		private Dictionary<string, DateTime> lastEventTimes = new Dictionary<string, DateTime>();

		/// <summary>
		/// After a user logs on to their email, the Pop3Server notifies the domain to see if the user has used up too 
		/// much space.  Then space used is recorded for the domain's usage.
		/// </summary>
		/// <param name="mailboxAddress">The user name (does not include domain)</param>
		/// <param name="mailboxSize">The size of the user's mailbox</param>
		/// <remarks>This is a double check.  Adding a message also checks for space
		/// in MessageManager.SaveEmailMessage()</remarks>
		public void UpdateMailboxManagerSize(string mailboxAddress, long mailboxSize)
		{
			// Sizes are tracked only for registered users; calls for aliases, lists or unknown
			// names return at once.
			if (!UserExists(mailboxAddress))
				return;

			// Check that this user hasn't maxed out usage
			try
			{
				// 4 * 60 minutes is four hours. No usage event fires during the first four hours
				// after Mailman.lastStartTime, which is compared with local time, while the
				// per-mailbox throttle below uses UTC.
				if (Mailman.lastStartTime.AddMinutes(4 * 60) < System.DateTime.Now)
				{
					// Fires only when this mailbox has no recorded event or its last one is more
					// than four hours old.
					if (!(lastEventTimes.ContainsKey(mailboxAddress) && lastEventTimes[mailboxAddress].AddMinutes(4 * 60) >= DateTime.UtcNow))
					{
						User user;

						if (GetUser(mailboxAddress, out user))
						{
							// maxMailboxSize is treated as megabytes. For example, 52,428,800
							// bytes in a 100 MB mailbox gives 52428800 * 100 / (100 * 1024 * 1024)
							// = 50 percent, and the mailboxusagemb argument is 52428800 / 1024 /
							// 1024 = 50.
							int percent = (int)((float)mailboxSize * 100f / (((float)user.maxMailboxSize) * 1024f * 1024f));

							List<EventArgument> evt = new List<EventArgument>();
							evt.Add(new EventArgumentInt("mailboxusagepercent", percent));
							evt.Add(new EventArgumentInt("mailboxsizemax", user.maxMailboxSize));
							evt.Add(new EventArgumentInt("mailboxusagemb", (int)(mailboxSize / 1024 / 1024)));
							evt.Add(new EventArgumentString("emailaddress", mailboxAddress + "@" + name));
							evt.Add(new EventArgumentString("domain", name));
							Mailman.Get().eventManager.FireEvent(30002, evt);
						}

						// The time is recorded even when GetUser fails, so a failed lookup also
						// waits four hours before the next try.
						lastEventTimes[mailboxAddress] = DateTime.UtcNow;
					}
				}
			}
			catch
			{
			}

			// Any failure while raising the event is swallowed, so the size bookkeeping below
			// still runs. The name is lower-cased only here, so event throttling keys on the name
			// as given while the size list uses the folded form.
			mailboxAddress = mailboxAddress.Trim().ToLowerInvariant();

			long temp = 0;
			bool lookForName = true;

			// One pass updates the matching entry and sums every entry's size; with no match a new
			// entry is added and its size joins the sum. With entries bob 10 and ann 20, updating
			// bob to 15 gives 35, and a new carl of 5 would then give 40.
			lock (mailboxManagerInfoListLockObj)
			{
				foreach (MailboxManagerInfo info in mailboxManagerInfoList)
				{
					if (info.Name == mailboxAddress)
					{
						info.Size = mailboxSize;
						lookForName = false;
					}
					temp += info.Size;
				}

				// If we didn't find the user, add them
				if (lookForName)
				{
					mailboxManagerInfoList.Add(new MailboxManagerInfo(mailboxAddress, mailboxSize));
					temp += mailboxSize;
				}
			}

			size = temp;

			//Check to see if the entire domain has been exceeded
			try
			{
				if (Mailman.lastStartTime.AddMinutes(4 * 60) < System.DateTime.Now)
				{
					// Same four-hour throttle for the domain-wide event, kept in the same
					// dictionary under the fixed ~~~~domain key.
					if (!(lastEventTimes.ContainsKey("~~~~domain") && lastEventTimes["~~~~domain"].AddMinutes(4 * 60) >= DateTime.UtcNow))
					{
						// settings.maxSize is multiplied by 1024 to get bytes and divided by 1024
						// for the reported maximum in megabytes, so it is read as kilobytes. A
						// size of 52,428,800 bytes with maxSize 102400 gives 50 percent and a
						// domainsizemax of 100.
						int percent = (int)((float)size * 100f / (((float)settings.maxSize) * 1024f));

						List<EventArgument> evt = new List<EventArgument>();
						evt.Add(new EventArgumentInt("domainusagepercent", percent));
						evt.Add(new EventArgumentInt("domainsizemax", settings.maxSize / 1024));
						evt.Add(new EventArgumentInt("domainusagemb", (int)(size / 1024 / 1024)));
						evt.Add(new EventArgumentString("domain", name));
						Mailman.Get().eventManager.FireEvent(20005, evt);

						lastEventTimes["~~~~domain"] = DateTime.UtcNow;
					}
				}
			}
			catch
			{
			}

			// domain.cfg is rewritten on every call, so the stored sizes follow memory after each
			// update; SaveConfig swallows any write error.
			SaveConfig();
		}

		private object configFileLockObj = new object();

		/// <summary>
		/// Saves domain information to domain.cfg
		/// </summary>
		private void SaveConfig()
		{
			// Writes domain.cfg in a fixed binary layout: a 64-bit format marker, a 32-bit entry
			// count, then for each entry its name as a length-prefixed string, its size as a
			// 64-bit number and its alert flag. The marker written is the one LoadConfig reads
			// with the alert flag, so any layout change must be made on both sides and under a new
			// marker. Any error is swallowed.
			string filePath = System.IO.Path.Combine(directory, "domain.cfg");

			try
			{
				lock (mailboxManagerInfoListLockObj)
				{
					// FileShare.None keeps other readers out while writing. The list lock is held
					// for the whole write, so entries cannot change mid-file.
					using (BinaryWriter bw = new BinaryWriter(new BufferedStream(new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))))
					{
						// ZallaLio 4 adds additional info and breaks bw compatibility
						bw.Write((long)1007547666915936590);

						bw.Write(mailboxManagerInfoList.Count);
						for (int x = 0; x < mailboxManagerInfoList.Count; x++)
						{
							bw.Write(mailboxManagerInfoList[x].Name);
							bw.Write(mailboxManagerInfoList[x].Size);
							bw.Write(mailboxManagerInfoList[x].HasAlerts);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Loads necessary domain information from domain.cfg
		/// </summary>
		private void LoadConfig()
		{
			// Rebuilds mailboxManagerInfoList and size from domain.cfg. Entries for names that are
			// not registered users, and repeats of a name, are dropped, so this must run after the
			// constructor has filled usersDict. An unknown marker reads nothing and leaves size as
			// it was; any exception, including a missing file, sets size to -1.
			int userCount = 0;

			string filePath = System.IO.Path.Combine(directory, "domain.cfg");

			string username;
			bool remindersOn;
			long spaceUsed;

			long temp = 0;

			// Make sure the users aren't added more than once
			// Previous ZallaLio versions did not make sure a save only one time when using the UpdateMailboxManagerSize function
			Dictionary<string, int> usernameDict = new Dictionary<string, int>();

			try
			{
				lock (mailboxManagerInfoListLockObj)
				{
					using (BinaryReader br = new BinaryReader(new BufferedStream(new FileStream(filePath, FileMode.Open, FileAccess.Read))))
					{
						// The first eight bytes pick the layout. The marker SaveConfig writes has
						// a boolean alert flag per entry. The other marker has none, and its
						// entries use the MailboxManagerInfo constructor that takes no flag.
						long formatVersion = br.ReadInt64();

						switch (formatVersion)
						{
							case 1007547666915936590:
								userCount = br.ReadInt32();

								// A count of zero sets -1 here, but the assignment after the loop
								// replaces it with the total, so such a file ends with size 0.
								if (userCount == 0)
									size = -1;

								for (int x = 0; x < userCount; x++)
								{
									// Each name passes through Parser.StripUserName before the
									// checks. Every field of an entry is read even when the entry
									// is dropped, which keeps the stream aligned for the next one.
									username = EvbeDex.Common.Parser.StripUserName(br.ReadString());
									spaceUsed = br.ReadInt64();
									remindersOn = br.ReadBoolean();

									// usernameDict compares the stripped names as exact strings.
									// When a name appears twice in the same form, the first
									// occurrence and its size are kept.
									if (UserExists(username) && !usernameDict.ContainsKey(username))
									{
										usernameDict.Add(username, 0);

										mailboxManagerInfoList.Add(new MailboxManagerInfo(username, spaceUsed, remindersOn));
										temp += spaceUsed;
									}
								}

								size = temp;
								break;

							// Original ZallaLio 4
							case 1144920696791929707:
								userCount = br.ReadInt32();

								if (userCount == 0)
									size = -1;

								for (int x = 0; x < userCount; x++)
								{
									username = EvbeDex.Common.Parser.StripUserName(br.ReadString());
									spaceUsed = br.ReadInt64();

									if (UserExists(username) && !usernameDict.ContainsKey(username))
									{
										usernameDict.Add(username, 0);

										mailboxManagerInfoList.Add(new MailboxManagerInfo(username, spaceUsed));
										temp += spaceUsed;
									}
								}

								size = temp;
								break;
						}
					}
				}
			}
			catch
			{
				size = -1;
			}

			// reloadAllUsers comes only from domainConfig.xml; when it is set, each user is loaded
			// and saved once here. The flag is cleared in memory, and SaveSettings does not write
			// it, so the next settings save leaves it out of the file.
			if (settings.reloadAllUsers)
			{
				settings.reloadAllUsers = false;
				foreach (User user in UsersArr)
				{
					user.Load();
					user.Save();
				}
			}
		}

		/// <summary>
		/// Sets whether a given user has reminders or not.
		/// </summary>
		/// <param name="Name">The user name</param>
		/// <param name="morerems">True if they have reminders</param>
		public void SetUsersReminders(string Name, bool morerems)
		{
			// Matches by exact, case-sensitive name and updates every match. Names added by
			// UpdateMailboxManagerSize are lower-cased, so callers need that form. The change
			// stays in memory until SaveConfig next runs, which happens on the next size update.
			for (int i = 0; i < mailboxManagerInfoList.Count; i++)
			{
				if (mailboxManagerInfoList[i].Name == Name)
					mailboxManagerInfoList[i].HasAlerts = morerems;
			}
		}

		/// <summary>
		/// Returns a list of all users who have alerts set on them.
		/// </summary>
		public List<string> GetUsersWithReminders()
		{
			// Returns, in list order, the names of in-memory entries whose HasAlerts is set; the
			// list is empty when there are none.
			List<string> tmplist = new List<string>();

			for (int i = 0; i < mailboxManagerInfoList.Count; i++)
			{
				if (mailboxManagerInfoList[i].HasAlerts)
					tmplist.Add(mailboxManagerInfoList[i].Name);
			}

			return tmplist;
		}

		// Start saving stuff

		/// <summary>
		/// Writes the white list section of the domain settings
		/// </summary>
		private void Save_WhiteList(XmlTextWriter writer)
		{
			// Writes a WhiteList element only when either array has an entry. Addresses come
			// before domains, each is trimmed, and blank entries are skipped.
			// LoadSection_WhiteList reads both element names back into one list.
			string[] domains = settings.emailWhitelist.Domains;
			string[] addresses = settings.emailWhitelist.EmailAddresses;

			if (domains.Length > 0 || addresses.Length > 0)
			{
				writer.WriteStartElement("WhiteList");

				foreach (string address in addresses)
				{
					if (address.Trim().Length > 0)
						writer.WriteElementString("address", address.Trim());
				}

				foreach (string domain in domains)
				{
					if (domain.Trim().Length > 0)
						writer.WriteElementString("domain", domain.Trim());
				}

				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Saves all the domain settings to domainConfig.xml
		/// </summary>
		public void SaveSettings()
		{
			// Writes every domain setting to domainConfig_temp.xml and then passes it, with the
			// domainConfig_bak.xml path, to DataManager.CommitTempFile. That call is reached only
			// after a complete write. Element names must match what LoadSettings and its section
			// readers expect, and they compare names lower-cased. The method also changes settings
			// in place: it adds or trims default alert profiles and makes a positive SPF pass
			// weight negative. Exceptions are not caught.
			string filePath = System.IO.Path.Combine(directory, "domainConfig.xml");
			string filePathTemp = System.IO.Path.Combine(directory, "domainConfig_temp.xml");
			string filePathBak = System.IO.Path.Combine(directory, "domainConfig_bak.xml");
			XmlTextWriter writer = null;

			try
			{
				// The settings lock covers the whole write, so LoadSettings cannot replace values
				// while they are being written.
				lock (domainSettingsLockObj)
				{
					writer = new XmlTextWriter(filePathTemp, System.Text.Encoding.UTF8);
					writer.Formatting = System.Xml.Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("DomainConfigDataSet"); // this must match the old dataset name for backwards compatibility

					writer.WriteStartElement("DomainConfig");

					// Values go out through ToString, so booleans appear as True or False, which
					// bool.Parse accepts in any case on the way back.
					writer.WriteElementString("adi", settings.activeDirectoryIntegration.ToString());
					writer.WriteElementString("allowUsersToOverridePrimarySignature", settings.allowUsersToOverridePrimarySignature.ToString());
					writer.WriteElementString("allowSkinSettingForUsers", settings.allowSkinSettingForUsers.ToString());
					writer.WriteElementString("allowUnlimitedAutoResponders", settings.allowUnlimitedAutoResponders.ToString());
					writer.WriteElementString("altSmtpPortEnabled", settings.altSmtpPortEnabled.ToString());
					writer.WriteElementString("altSmtpPort", settings.altSmtpPort.ToString());
					writer.WriteElementString("bypassforwardblacklist", settings.bypassForwardBlackList.ToString());
					writer.WriteElementString("bypassgreylisting", settings.bypassGreyListing.ToString());
					writer.WriteElementString("default5Skin", settings.defaultSkin.ToString());
					writer.WriteElementString("catchAll", settings.catchAll);
					writer.WriteElementString("domainUrl", this.settings.domainUrl);
					writer.WriteElementString("redirectOnLogout", settings.redirectOnLogout.ToString());
					writer.WriteElementString("overrideRedirect", this.settings.overrideRedirect.ToString());
					writer.WriteElementString("publicAvailability", this.settings.publicAvailability.ToString());
					writer.WriteElementString("enablePopRetrieval", this.settings.enablePopRetrieval.ToString());
					writer.WriteElementString("enableIMAPRetrieval", this.settings.enableIMAPRetrieval.ToString());
					writer.WriteElementString("enableEmailReports", this.settings.enableEmailReports.ToString());
					writer.WriteElementString("enableMailSigning", settings.enableMailSigning.ToString());
					writer.WriteElementString("enableDomainKeySigning_DA", settings.enableDomainKeySigning_DA.ToString());
					writer.WriteElementString("enableDkimSigning_DA", settings.enableDkimSigning_DA.ToString());

					// One eventGroup element per group; Load_DomainConfig starts from an empty
					// list and adds each one.
					foreach (string group in settings.eventGroups)
						writer.WriteElementString("eventGroup", group);

					writer.WriteElementString("dkPrivateKey", settings.domainKeysSettings.privateKey);
					writer.WriteElementString("dkPublicKey", settings.domainKeysSettings.publicKey);
					writer.WriteElementString("dkSelector", settings.domainKeysSettings.selector);
					writer.WriteElementString("dkCanonicalizationAlgorithm", settings.domainKeysSettings.canonicalizationAlgorithm);
					writer.WriteElementString("dkimCanonicalizationAlgorithm_Body", settings.domainKeysSettings.dkimCanonicalizationAlgorithm_Body);
					writer.WriteElementString("dkimCanonicalizationAlgorithm_Header", settings.domainKeysSettings.dkimCanonicalizationAlgorithm_Header);
					writer.WriteElementString("dkimHashAlgorithm", settings.domainKeysSettings.dkimHashAlgorithm);
					writer.WriteElementString("dkimHeaderFieldOption", settings.domainKeysSettings.dkimHeaderFieldOption);
					// Header fields go through GetHeaderFieldsSaveStr and come back through
					// LoadHeaderFields, so those two must agree on the text format.
					writer.WriteElementString("dkimHeaderFields", settings.domainKeysSettings.GetHeaderFieldsSaveStr());

					writer.WriteElementString("imapPort", settings.imapPort.ToString());
					writer.WriteElementString("isEnabled", settings.isEnabled.ToString());
					writer.WriteElementString("isSmtpAuthenticationRequired", (settings.isSmtpAuthRequired).ToString());
					writer.WriteElementString("listCommandAddress", this.settings.listCommandAddress);
					writer.WriteElementString("mailingListDbVersion", this.settings.mailingListDbVersion.ToString());
					writer.WriteElementString("mainDomainAdmin", this.settings.mainDomainAdmin);
					writer.WriteElementString("maxAliases", this.settings.maxAliases.ToString());
					writer.WriteElementString("maxDomainAliases", this.settings.maxDomainAliases.ToString());
					writer.WriteElementString("maxLists", this.settings.maxLists.ToString());
					writer.WriteElementString("maxMailboxSize", this.settings.maxMailboxSize.ToString());
					writer.WriteElementString("maxMessages", this.settings.maxMessages.ToString());
					writer.WriteElementString("maxMessageSize", this.settings.maxMessageSize.ToString());
					writer.WriteElementString("maxPopRetrievalAccounts", this.settings.maxPopRetrievalAccounts.ToString());
					writer.WriteElementString("maxImapRetrievalAccounts", this.settings.maxImapRetrievalAccounts.ToString());
					writer.WriteElementString("maxRecipients", this.settings.maxRecipients.ToString());
					writer.WriteElementString("maxMessagesPerHourEnabled", this.settings.maxMessagesPerHourEnabled.ToString());
					writer.WriteElementString("maxMessagesPerHour", this.settings.maxMessagesPerHour.ToString());
					writer.WriteElementString("maxSmtpOutBandwidthPerHourEnabled", this.settings.maxSmtpOutBandwidthPerHourEnabled.ToString());
					writer.WriteElementString("maxSmtpOutBandwidthPerHour", this.settings.maxSmtpOutBandwidthPerHour.ToString());
					writer.WriteElementString("maxBouncesReceivedPerHourEnabled", this.settings.maxBouncesReceivedPerHourEnabled.ToString());
					writer.WriteElementString("maxBouncesReceivedPerHour", this.settings.maxBouncesReceivedPerHour.ToString());

					writer.WriteElementString("maxSize", this.settings.maxSize.ToString());
					writer.WriteElementString("maxUsers", this.settings.maxUsers.ToString());
					writer.WriteElementString("messagePriority", settings.messagePriority.ToString());
					writer.WriteElementString("messagePriorityEnabled", settings.messagePriorityEnabled.ToString());

					writer.WriteElementString("messagePriority_SizeThreshold", settings.messagePriority_SizeThreshold.ToString());
					writer.WriteElementString("messagePriority_SizeThresholdEnabled", settings.messagePriority_SizeThresholdEnabled.ToString());
					writer.WriteElementString("messagePriority_SizeThresholdPriority", settings.messagePriority_SizeThresholdPriority.ToString());

					writer.WriteElementString("messagePriority_AutoResponderPriorityEnabled", settings.messagePriority_AutoResponderPriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_AutoResponderPriority", settings.messagePriority_AutoResponderPriority.ToString());
					writer.WriteElementString("messagePriority_BouncePriorityEnabled", settings.messagePriority_BouncePriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_BouncePriority", settings.messagePriority_BouncePriority.ToString());
					writer.WriteElementString("messagePriority_EmailReportPriorityEnabled", settings.messagePriority_EmailReportPriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_EmailReportPriority", settings.messagePriority_EmailReportPriority.ToString());
					writer.WriteElementString("messagePriority_EventEmailPriorityEnabled", settings.messagePriority_EventEmailPriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_EventEmailPriority", settings.messagePriority_EventEmailPriority.ToString());
					writer.WriteElementString("messagePriority_MailingListPriorityEnabled", settings.messagePriority_MailingListPriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_MailingListPriority", settings.messagePriority_MailingListPriority.ToString());
					// The CustomRetry1 and CustomRetry2 fields are stored under FirstRetry and
					// SecondRetry element names, and Load_DomainConfig maps those names back to
					// the same fields.
					writer.WriteElementString("messagePriority_FirstRetryPriorityEnabled", settings.messagePriority_CustomRetry1PriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_FirstRetryPriority", settings.messagePriority_CustomRetry1Priority.ToString());
					writer.WriteElementString("messagePriority_FirstRetryNumber", settings.messagePriority_CustomRetry1Number.ToString());
					writer.WriteElementString("messagePriority_SecondRetryPriorityEnabled", settings.messagePriority_CustomRetry2PriorityEnabled.ToString());
					writer.WriteElementString("messagePriority_SecondRetryPriority", settings.messagePriority_CustomRetry2Priority.ToString());
					writer.WriteElementString("messagePriority_SecondRetryNumber", settings.messagePriority_CustomRetry2Number.ToString());

					writer.WriteElementString("popPort", this.settings.popPort.ToString());
					// DateTime.ToBinary keeps the Kind along with the ticks, and Load_DomainConfig
					// restores the value with DateTime.FromBinary.
					writer.WriteElementString("popupAlertTimeUTC", this.settings.popupAlertTimeUTC.ToBinary().ToString());
					writer.WriteElementString("primarySignatureGuid", this.settings.primarySignatureGuid);
					writer.WriteElementString("serverIP", this.settings.serverIP);
					writer.WriteElementString("showContentFilteringMenu", this.settings.showContentFilteringMenu.ToString());
					writer.WriteElementString("showDomainAliasMenu", this.settings.showDomainAliasMenu.ToString());
					writer.WriteElementString("showListMenu", this.settings.showListMenu.ToString());
					writer.WriteElementString("showIMMenu", this.settings.showIMMenu.ToString());
					writer.WriteElementString("enableFileStorage", this.settings.enableFileStorage.ToString());
					writer.WriteElementString("enableGoogleDriveIntegration", this.settings.enableGoogleDriveIntegration.ToString());
					writer.WriteElementString("showSpamMenu", this.settings.showSpamMenu.ToString());
					writer.WriteElementString("showUserReports", this.settings.showUserReports.ToString());
					writer.WriteElementString("showDomainReports", this.settings.showDomainReports.ToString());
					writer.WriteElementString("showCalendar", this.settings.showCalendar.ToString());
					writer.WriteElementString("showContacts", this.settings.showContacts.ToString());
					writer.WriteElementString("showNotes", this.settings.showNotes.ToString());
					writer.WriteElementString("showTasks", this.settings.showTasks.ToString());
					writer.WriteElementString("syncML", this.settings.syncML.ToString());
					writer.WriteElementString("enableEWS", this.settings.enableEWS.ToString());
					writer.WriteElementString("footerEnabled", settings.footerSettings.Enabled.ToString());
					writer.WriteElementString("footerText", settings.footerSettings.FooterText);
					writer.WriteElementString("footerAllowOverride", settings.footerSettings.AllowOverride.ToString());
					writer.WriteElementString("footerApplyToMailingLists", settings.footerSettings.ApplyToMailingLists.ToString());
					writer.WriteElementString("caRestrictionLevel", this.settings.caRestrictionLevel.ToString());
					writer.WriteElementString("smtpPort", this.settings.smtpPort.ToString());
					writer.WriteElementString("LDAP_Port", this.settings.ldapPort.ToString());
					writer.WriteElementString("LDAP_DisallowOptOut", this.settings.ldapDisallowOptOut.ToString());

					// One restrictedEvent element per event number; the loader starts from an
					// empty list and adds each one.
					foreach (int restrictedEvent in this.settings.restrictedEvents)
						writer.WriteElementString("restrictedEvent", restrictedEvent.ToString());

					writer.WriteElementString("shared_calendars", settings.sharedCalendars.ToString());
					writer.WriteElementString("shared_contacts", settings.sharedContacts.ToString());
					writer.WriteElementString("shared_notes", settings.sharedNotes.ToString());
					writer.WriteElementString("shared_folders", settings.sharedFolders.ToString());
					writer.WriteElementString("shared_tasks", settings.sharedTasks.ToString());
					writer.WriteElementString("shared_globaladdresslist", settings.sharedGlobalAddressList.ToString());
					writer.WriteElementString("EnableDomainUserServiceControl", settings.enableDomainUserServiceControl.ToString());

					writer.WriteElementString("DisableMailingListDeliveryEnabled", settings.DisableMailingListDeliveryEnabled.ToString());
					writer.WriteElementString("DisableMailingListDeliveryAfterXBounces", settings.DisableMailingListDeliveryAfterXBounces.ToString());
					writer.WriteElementString("MailingListBaseUrlEnabled", settings.MailingListBaseUrlEnabled.ToString());
					writer.WriteElementString("MailingListBaseUrl", this.settings.MailingListBaseUrl);

					// The license is stored in the form SyncToolLicense.ConvertToSaveString
					// produces and is read back through ConvertFromSaveString.
					writer.WriteElementString("syncLicense", SyncToolLicense.ConvertToSaveString(settings.syncLicense));

					// Closes DomainConfig. The sections after it sit directly under the root, and
					// LoadSettings dispatches them by name.
					writer.WriteEndElement();

					// Popup alerts are written as separate top-level items, which LoadSettings
					// adds to settings.popupAlerts one at a time.
					foreach (PopupAlertItem item in settings.popupAlerts)
						item.ToXML(writer);

					// Ensure a default alert profile exists before saving
					if (settings.alertProfiles.Count == 0)
					{
						var defaultProfile = AlertProfile.GetDefaultAlertProfile();
						settings.alertProfiles.Add(defaultProfile);
					}
					else
					{
						// Keeps exactly one default profile. The first default found is renamed
						// @DefaultNotifProfile, and any later defaults are removed. With A
						// (default), B and C (default), A is renamed, B stays and C is dropped.
						// Removal waits until after the scan so the indexes stay valid.
						int count = 0;
						var removeList = new List<AlertProfile>();
						for (int i = 0; i < settings.alertProfiles.Count; i++)
						{
							if (settings.alertProfiles[i].IsDefaultProfile)
							{
								count += 1;
								if (count > 1)
								{
									removeList.Add(settings.alertProfiles[i]);
								}
								else
								{
									settings.alertProfiles[i].Name = "@DefaultNotifProfile";
								}
							}
						}

						foreach(var removeMe in removeList)
						{
							settings.alertProfiles.Remove(removeMe);
						}
					}

					// Profiles are written after that clean-up, so the file holds the
					// single-default list.
					foreach (AlertProfile profile in settings.alertProfiles)
						profile.ToXML(writer);


					Save_WhiteList(writer);

					// ContentFilterGroup.SaveGroupsToXml writes the groups and its
					// LoadGroupsFromXml reads them back, so the element layout belongs to that
					// class.
					ContentFilterGroup.SaveGroupsToXml(writer, settings.contentFilterGroups);

					writer.WriteStartElement("AutoCleanOptions");
					writer.WriteElementString("AllowUserOverride", settings.autoCleanAllowUserOverride.ToString());
					writer.WriteElementString("OverrideActive", settings.autoCleanOverrideActive.ToString());
					// Each option writes itself under the AutoCleanOption name that
					// Load_AutoCleanOptions looks for.
					foreach (AutoCleanSetting option in settings.autoCleanDomainSettings)
					{
						option.SaveToXml(writer, "AutoCleanOption");
					}
					writer.WriteEndElement();

					// The element is written as SecurityOverrride, and Load_SecurityOverride stops
					// reading at an end tag of exactly that name, so the two spellings must change
					// together.
					writer.WriteStartElement("SecurityOverrride");
					writer.WriteElementString("SpamForwardOverrideActive", this.settings.spamForwardOverrideActive.ToString());
					writer.WriteElementString("SpamRelayOverrideActive", this.settings.spamRelayOverrideActive.ToString());
					writer.WriteElementString("SpamForwardOption", this.settings.spamForwardOption.ToString());
					writer.WriteElementString("SpamRelayOption", this.settings.spamRelayOption.ToString());
					writer.WriteEndElement();

					writer.WriteStartElement("SpamOptions");
					writer.WriteElementString("OverrideActive", this.settings.spamCheckOverrideActive.ToString());
					writer.WriteElementString("SpamLevelLowWeight", this.settings.spamLevelLowWeight.ToString());
					writer.WriteElementString("SpamLevelMedWeight", this.settings.spamLevelMedWeight.ToString());
					writer.WriteElementString("SpamLevelHighWeight", this.settings.spamLevelHighWeight.ToString());
					// The three level actions are written as child elements. Load_SpamOptions
					// passes them to ContentFilterAction2.LoadFromXml using their lower-cased
					// names.
					settings.spamLevelLowAction.SaveToXml(writer, "spamLevelLowAction");
					settings.spamLevelMedAction.SaveToXml(writer, "spamLevelMedAction");
					settings.spamLevelHighAction.SaveToXml(writer, "spamLevelHighAction");
					writer.WriteEndElement();

					// Per-check weights are stored only when the domain overrides spam checking.
					// Otherwise no SpamWeights section is written, and Load_SpamWeights does not
					// run on the next load.
					if (settings.spamCheckOverrideActive)
					{
						writer.WriteStartElement("SpamWeights");
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "Bayesian Filtering");
						writer.WriteElementString("weight", this.settings.spamCheckBayesianFilteringWeight.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "Reverse DNS Lookup");
						writer.WriteElementString("weight", this.settings.spamCheckReverseDNSWeight.ToString());
						writer.WriteEndElement();

						// A stored pass weight is kept at zero or below: a pass weight of 5 is
						// saved as -5, and the negated value also stays in settings.
						if (settings.spfSettings.wtPass > 0)			// Make sure it's negative
							settings.spfSettings.wtPass *= -1;

						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_Pass");
						writer.WriteElementString("weight", this.settings.spfSettings.wtPass.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_Fail");
						writer.WriteElementString("weight", this.settings.spfSettings.wtFail.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_SoftFail");
						writer.WriteElementString("weight", this.settings.spfSettings.wtSoftFail.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_Neutral");
						writer.WriteElementString("weight", this.settings.spfSettings.wtNeutral.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_None");
						writer.WriteElementString("weight", this.settings.spfSettings.wtNone.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_NoRecord");
						writer.WriteElementString("weight", this.settings.spfSettings.wtNoRecord.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_TempError");
						writer.WriteElementString("weight", this.settings.spfSettings.wtTempError.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_SPF_PermError");
						writer.WriteElementString("weight", this.settings.spfSettings.wtPermError.ToString());
						writer.WriteEndElement();

						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_DK_Pass");
						writer.WriteElementString("weight", this.settings.dkSettings.wtPass.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_DK_Fail");
						writer.WriteElementString("weight", this.settings.dkSettings.wtFail.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_DK_None");
						writer.WriteElementString("weight", this.settings.dkSettings.wtNone.ToString());
						writer.WriteEndElement();

						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_DKIM_PASS");
						writer.WriteElementString("weight", this.settings.dkimSettings.wtPass.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_DKIM_Fail");
						writer.WriteElementString("weight", this.settings.dkimSettings.wtFail.ToString());
						writer.WriteEndElement();
						writer.WriteStartElement("SpamWeight");
						writer.WriteElementString("name", "_DKIM_None");
						writer.WriteElementString("weight", this.settings.dkimSettings.wtNone.ToString());
						writer.WriteEndElement();

						// Built-in checks already written above are skipped by their lower-cased,
						// trimmed names. Every other filter, such as those set by
						// ResetSpamWeights, is written with its own name and weight.
						foreach (SpamFilter filter in this.settings.spamFilters)
						{
							string name = filter.check.name.ToLowerInvariant().Trim();

							if (name != "bayesian filtering" && name != "_spf" && name != "reverse dns lookup" && name != "_dk" && name != "_dkim")
							{
								writer.WriteStartElement("SpamWeight");
								writer.WriteElementString("name", filter.check.name);
								writer.WriteElementString("weight", filter.Weight.ToString());
								writer.WriteEndElement();
							}
						}
						writer.WriteEndElement();
					}

					// When no new-user defaults exist, the whole block is skipped, and on the next
					// load Load_NewUserDefaultSettings does not run.
					if (settings.NewUserDefaultSettings != null)
					{
						writer.WriteStartElement("NewUserDefaultSettings");
						writer.WriteElementString("BlockImages", settings.NewUserDefaultSettings.blockImages.ToString());
						writer.WriteElementString("SyncPanels", settings.NewUserDefaultSettings.syncPanels.ToString());
						writer.WriteElementString("AutoPreview", settings.NewUserDefaultSettings.previewAutoPreview.ToString());
						writer.WriteElementString("PreviewAutoMarkAsRead", settings.NewUserDefaultSettings.previewAutoMarkAsRead.ToString());
						writer.WriteElementString("PreviewOnRight", settings.NewUserDefaultSettings.previewOnRight.ToString());
						writer.WriteElementString("UsePreviewPane", settings.NewUserDefaultSettings.previewUsePreview.ToString());
						writer.WriteElementString("OpenMessageInWindow", settings.NewUserDefaultSettings.openMessageInWindow.ToString());
						writer.WriteElementString("PopupCalendars", settings.NewUserDefaultSettings.popupCalendars.ToString());
						writer.WriteElementString("PopupContacts", settings.NewUserDefaultSettings.popupContacts.ToString());
						writer.WriteElementString("PopupNotes", settings.NewUserDefaultSettings.popupNotes.ToString());
						writer.WriteElementString("PopupTasks", settings.NewUserDefaultSettings.popupTasks.ToString());
						writer.WriteElementString("MessagesPerPage", settings.NewUserDefaultSettings.messagesPerPage.ToString());
						writer.WriteElementString("UpcomingEventsDuration", settings.NewUserDefaultSettings.upcomingEventsDuration.ToString());
						writer.WriteElementString("RefreshRateInMinutes", settings.NewUserDefaultSettings.messageRefreshRateInSeconds.ToString());
						writer.WriteElementString("IncomingMessageFormat", settings.NewUserDefaultSettings.viewMessagesAs.ToString());
						writer.WriteElementString("IncomingMessageSort", settings.NewUserDefaultSettings.sortBy.ToString());
						writer.WriteElementString("IncomingMessageSortDescending", settings.NewUserDefaultSettings.sortDescending.ToString());
						writer.WriteElementString("disableReminders", settings.NewUserDefaultSettings.disableReminders.ToString());
						writer.WriteElementString("autoPopupReminders", settings.NewUserDefaultSettings.autoPopupReminders.ToString());
						writer.WriteElementString("enableSounds", settings.NewUserDefaultSettings.enableSounds.ToString());
						foreach (string group in settings.NewUserDefaultSettings.eventGroups)
						{
							writer.WriteElementString("EventGroup", group);
						}
						// The domain's alert profiles are written again inside this block.
						// Load_NewUserDefaultSettings consumes them without a matching case, so on
						// load they are taken only from the top-level copies.
						foreach (AlertProfile profile in settings.alertProfiles)
							profile.ToXML(writer);
						writer.WriteElementString("AutoRespondOnDirectMailOnly", settings.NewUserDefaultSettings.autoRespondOnDirectMailOnly.ToString());
						writer.WriteElementString("NewMessageFormat", settings.NewUserDefaultSettings.composeMethod.ToString());
						writer.WriteElementString("NewMessageEncoding", settings.NewUserDefaultSettings.textEncoding.ToString());
						writer.WriteElementString("ComposeFont", settings.NewUserDefaultSettings.composeFont.ToString());
						writer.WriteElementString("ComposeFontSize", settings.NewUserDefaultSettings.composeFontSize.ToString());
						writer.WriteElementString("SaveSentItems", settings.NewUserDefaultSettings.saveCopyAsSent.ToString());
						writer.WriteElementString("PopupNewMessage", settings.NewUserDefaultSettings.popupNewMessage.ToString());
						writer.WriteElementString("CloseMessage", settings.NewUserDefaultSettings.closeMessage.ToString());
						writer.WriteElementString("RequestReceipts", settings.NewUserDefaultSettings.requestReceipts.ToString());
						writer.WriteElementString("AutoTrustRecipients", settings.NewUserDefaultSettings.autoTrustRecipients.ToString());
						writer.WriteElementString("EnableDomainKeySigning", settings.NewUserDefaultSettings.enableDomainKeySigning.ToString());
						writer.WriteElementString("ForwardingMethod", settings.NewUserDefaultSettings.forwardAs.ToString());
						writer.WriteElementString("AutoSaveDraftTime", settings.NewUserDefaultSettings.autoSaveDraftTime.ToString());
						writer.WriteElementString("ReplyHeaderType", settings.NewUserDefaultSettings.headerDisplay.ToString());
						writer.WriteElementString("ReplyIndicator", settings.NewUserDefaultSettings.replyMessageIndicator.ToString());
						writer.WriteElementString("EmbedReplies", settings.NewUserDefaultSettings.embedReplies.ToString());
						writer.WriteElementString("PlusAddressingEnabled", settings.NewUserDefaultSettings.plusAddressingEnabled.ToString());
						writer.WriteElementString("PlusAddressingFolder", settings.NewUserDefaultSettings.plusAddressingFolder.ToString());
						writer.WriteElementString("maxMessagesSentPerHourEnabled", settings.NewUserDefaultSettings.maxMessagesSentPerHourEnabled.ToString());
						writer.WriteElementString("maxMessagesSentPerHour", settings.NewUserDefaultSettings.maxMessagesSentPerHour.ToString());
						writer.WriteElementString("maxSmtpOutBandwidthPerHourEnabled", settings.NewUserDefaultSettings.maxSmtpOutBandwidthPerHourEnabled.ToString());
						writer.WriteElementString("maxSmtpOutBandwidthPerHour", settings.NewUserDefaultSettings.maxSmtpOutBandwidthPerHour.ToString());
						writer.WriteElementString("EnableAnimations", settings.NewUserDefaultSettings.enableAnimations.ToString());
						writer.WriteElementString("ScrollMenu", settings.NewUserDefaultSettings.scrollMenu.ToString());
						writer.WriteElementString("StartupPage", settings.NewUserDefaultSettings.startupPage);
						writer.WriteElementString("bypassGreylist", settings.NewUserDefaultSettings.disableGreylisting.ToString());
						writer.WriteElementString("SpellCheckDictionary", settings.NewUserDefaultSettings.dictionaryLanguage.ToString());
						writer.WriteElementString("TimeZone", settings.NewUserDefaultSettings.timeZoneIndex.ToString());
						// The permission map is written as its integer value and cast back from
						// int on load.
						writer.WriteElementString("ServiceLevelMap", ((int)settings.NewUserDefaultSettings.serviceLevelMap).ToString());
						writer.WriteElementString("ForwardingAddress", settings.NewUserDefaultSettings.forwardingAddress);
						writer.WriteElementString("ForwardOption", settings.NewUserDefaultSettings.spamForwardOption);
						writer.WriteElementString("DeleteOnForward", settings.NewUserDefaultSettings.deleteMailOnForward.ToString());
						writer.WriteElementString("AuthType", settings.NewUserDefaultSettings.AuthType.ToString());
						writer.WriteElementString("DeletedMessageAction", settings.NewUserDefaultSettings.DeletedMessageAction.ToString());
						writer.WriteElementString("HideFromLdap", settings.NewUserDefaultSettings.HideFromLdap.ToString());
						writer.WriteElementString("MailboxSize", settings.NewUserDefaultSettings.MailboxSize.ToString());
						writer.WriteElementString("WindowsDomainName", settings.NewUserDefaultSettings.WindowsDomainName.ToString());
						writer.WriteElementString("WindowsDomainOU", settings.NewUserDefaultSettings.WindowsDomainOU.ToString());
						writer.WriteElementString("enablePopRetrieval", settings.NewUserDefaultSettings.enablePopRetrieval.ToString());
						writer.WriteElementString("enableImapRetrieval", settings.NewUserDefaultSettings.enableImapRetrieval.ToString());
						writer.WriteElementString("lockPassword", settings.NewUserDefaultSettings.lockPassword.ToString());

						// Only group Guids are written; on load they are matched against
						// UserGroups to rebuild the group objects.
						if (settings.NewUserDefaultSettings.UserGroups != null)
						{
							writer.WriteStartElement("UserGroups");
							foreach (var userGroup in settings.NewUserDefaultSettings.UserGroups)
							{
								writer.WriteElementString("UserGroup", userGroup.Guid);
							}
							writer.WriteEndElement();
						}

						writer.WriteEndElement();
					}

					// Signatures are written only when there is at least one. Each mapping writes
					// its own element, which LoadSettings collects into signatureMappings.
					if (settings.signatureCollection.Count > 0)
						settings.signatureCollection.SaveToXml(writer);

					foreach (SignatureMap map in settings.signatureMappings)
						map.SaveToXml(writer);


					writer.WriteEndElement(); // Close out of the final element
					writer.WriteEndDocument();
					writer.Flush();
					writer.Close();
					// The writer is closed and cleared before the commit, so the temp file is no
					// longer held open when CommitTempFile uses it and the finally block does not
					// close it a second time.
					writer = null;
					DataManager.CommitTempFile(filePathTemp, filePathBak, filePath);
				}
			}
			finally
			{
				// The writer is still set here only when an exception escaped above; the exception
				// still propagates after the close.
				if (writer != null) writer.Close();
			}
		}

		/// <summary>
		/// Resets this domain's settings
		/// </summary>
		public void Clear()
		{
			// Puts settings back to DomainSettings.defaultSettings and a few fixed values, so
			// LoadSettings starts from known values and any element missing from the file keeps
			// them. Fields not assigned here keep their current values. Collections such as
			// eventGroups, alertProfiles, the filter arrays and signatures are replaced with new
			// empty ones.
			settings.isSmtpAuthRequired = false;
			settings.isEnabled = true;
			settings.maxMailboxSize = DomainSettings.defaultSettings.maxMailboxSize;
			settings.maxMessageSize = DomainSettings.defaultSettings.maxMessageSize;
			settings.maxMessages = DomainSettings.defaultSettings.maxMessages;
			settings.maxRecipients = DomainSettings.defaultSettings.maxRecipients;
			settings.maxSize = DomainSettings.defaultSettings.maxSize;
			settings.maxDomainAliases = DomainSettings.defaultSettings.maxDomainAliases;
			settings.maxUsers = DomainSettings.defaultSettings.maxUsers;
			settings.maxAliases = DomainSettings.defaultSettings.maxAliases;
			settings.maxLists = DomainSettings.defaultSettings.maxLists;
			settings.maxPopRetrievalAccounts = DomainSettings.defaultSettings.maxPopRetrievalAccounts;
			settings.maxImapRetrievalAccounts = DomainSettings.defaultSettings.maxImapRetrievalAccounts;
			settings.maxMessagesPerHourEnabled = DomainSettings.defaultSettings.maxMessagesPerHourEnabled;
			settings.maxMessagesPerHour = DomainSettings.defaultSettings.maxMessagesPerHour;
			settings.maxSmtpOutBandwidthPerHourEnabled = DomainSettings.defaultSettings.maxSmtpOutBandwidthPerHourEnabled;
			settings.maxSmtpOutBandwidthPerHour = DomainSettings.defaultSettings.maxSmtpOutBandwidthPerHour;
			settings.maxBouncesReceivedPerHourEnabled = DomainSettings.defaultSettings.maxBouncesReceivedPerHourEnabled;
			settings.maxBouncesReceivedPerHour = DomainSettings.defaultSettings.maxBouncesReceivedPerHour;

			settings.messagePriority = DomainSettings.defaultSettings.messagePriority;
			settings.messagePriorityEnabled = DomainSettings.defaultSettings.messagePriorityEnabled;

			settings.messagePriority_AutoResponderPriority = DomainSettings.defaultSettings.messagePriority_AutoResponderPriority;
			settings.messagePriority_AutoResponderPriorityEnabled = DomainSettings.defaultSettings.messagePriority_AutoResponderPriorityEnabled;
			settings.messagePriority_BouncePriority = DomainSettings.defaultSettings.messagePriority_BouncePriority;
			settings.messagePriority_BouncePriorityEnabled = DomainSettings.defaultSettings.messagePriority_BouncePriorityEnabled;
			settings.messagePriority_EmailReportPriority = DomainSettings.defaultSettings.messagePriority_EmailReportPriority;
			settings.messagePriority_EmailReportPriorityEnabled = DomainSettings.defaultSettings.messagePriority_EmailReportPriorityEnabled;
			settings.messagePriority_EventEmailPriority = DomainSettings.defaultSettings.messagePriority_EventEmailPriority;
			settings.messagePriority_EventEmailPriorityEnabled = DomainSettings.defaultSettings.messagePriority_EventEmailPriorityEnabled;
			settings.messagePriority_MailingListPriority = DomainSettings.defaultSettings.messagePriority_MailingListPriority;
			settings.messagePriority_MailingListPriorityEnabled = DomainSettings.defaultSettings.messagePriority_MailingListPriorityEnabled;
			settings.messagePriority_CustomRetry1Priority = DomainSettings.defaultSettings.messagePriority_CustomRetry1Priority;
			settings.messagePriority_CustomRetry1Number = DomainSettings.defaultSettings.messagePriority_CustomRetry1Number;
			settings.messagePriority_CustomRetry1PriorityEnabled = DomainSettings.defaultSettings.messagePriority_CustomRetry1PriorityEnabled;
			settings.messagePriority_CustomRetry2Priority = DomainSettings.defaultSettings.messagePriority_CustomRetry2Priority;
			settings.messagePriority_CustomRetry2Number = DomainSettings.defaultSettings.messagePriority_CustomRetry2Number;
			settings.messagePriority_CustomRetry2PriorityEnabled = DomainSettings.defaultSettings.messagePriority_CustomRetry2PriorityEnabled;
			settings.messagePriority_SizeThreshold = DomainSettings.defaultSettings.messagePriority_SizeThreshold;
			settings.messagePriority_SizeThresholdEnabled = DomainSettings.defaultSettings.messagePriority_SizeThresholdEnabled;
			settings.messagePriority_SizeThresholdPriority = DomainSettings.defaultSettings.messagePriority_SizeThresholdPriority;

			settings.eventGroups = new System.Collections.Generic.List<string>();
			settings.alertProfiles = new List<AlertProfile>();

			settings.serverIP = DomainSettings.defaultSettings.serverIP;
			settings.smtpPort = DomainSettings.defaultSettings.smtpPort;
			settings.altSmtpPortEnabled = DomainSettings.defaultSettings.altSmtpPortEnabled;
			settings.altSmtpPort = DomainSettings.defaultSettings.altSmtpPort;
			settings.popPort = DomainSettings.defaultSettings.popPort;
			settings.imapPort = DomainSettings.defaultSettings.imapPort;
			settings.ldapPort = DomainSettings.defaultSettings.ldapPort;
			settings.mainDomainAdmin = DomainSettings.defaultSettings.mainDomainAdmin;
			settings.catchAll = DomainSettings.defaultSettings.catchAll;
			settings.mailingListDbVersion = DomainSettings.defaultSettings.mailingListDbVersion;
			settings.listCommandAddress = DomainSettings.defaultSettings.listCommandAddress;
			// When the default list command address is blank, stserv is used, so after Clear the
			// field is not blank.
			if (settings.listCommandAddress.Trim().Length == 0) settings.listCommandAddress = "stserv";
			settings.showDomainAliasMenu = DomainSettings.defaultSettings.showDomainAliasMenu;
			settings.showListMenu = DomainSettings.defaultSettings.showListMenu;
			settings.showIMMenu = DomainSettings.defaultSettings.showIMMenu;
			settings.enableFileStorage = DomainSettings.defaultSettings.enableFileStorage;
			settings.enableGoogleDriveIntegration = DomainSettings.defaultSettings.enableGoogleDriveIntegration;
			settings.showSpamMenu = DomainSettings.defaultSettings.showSpamMenu;
			settings.showUserReports = DomainSettings.defaultSettings.showUserReports;
			settings.showDomainReports = DomainSettings.defaultSettings.showDomainReports;
			settings.showTasks = DomainSettings.defaultSettings.showTasks;
			settings.caRestrictionLevel = DomainSettings.defaultSettings.caRestrictionLevel;
			settings.showNotes = DomainSettings.defaultSettings.showNotes;
			settings.syncML = DomainSettings.defaultSettings.syncML;
			settings.enableEmailReports = DomainSettings.defaultSettings.enableEmailReports;
			settings.enableMailSigning = DomainSettings.defaultSettings.enableMailSigning;
			settings.enableDomainKeySigning_DA = DomainSettings.defaultSettings.enableDomainKeySigning_DA;
			settings.enableDkimSigning_DA = DomainSettings.defaultSettings.enableDkimSigning_DA;
			settings.showContacts = DomainSettings.defaultSettings.showContacts;
			settings.showCalendar = DomainSettings.defaultSettings.showCalendar;
			settings.showContentFilteringMenu = DomainSettings.defaultSettings.showContentFilteringMenu;
			settings.enablePopRetrieval = DomainSettings.defaultSettings.enablePopRetrieval;
			settings.enableIMAPRetrieval = DomainSettings.defaultSettings.enableIMAPRetrieval;

			settings.restrictedEvents.Clear();

			// The sharing, spam and auto-clean values below are fixed here rather than taken from
			// defaultSettings.
			settings.sharedCalendars = true;
			settings.sharedContacts = true;
			settings.sharedFolders = true;
			settings.sharedNotes = true;
			settings.sharedTasks = true;
			settings.sharedGlobalAddressList = true;

			settings.spamForwardOverrideActive = false;
			settings.spamRelayOverrideActive = false;
			settings.spamForwardOption = RelayForwardSpamType.None;
			settings.spamRelayOption = RelayForwardSpamType.Low;

			settings.spamCheckOverrideActive = false;
			// Default spam levels are weights 10, 20 and 30, with no action at any level.
			settings.spamLevelLowWeight = 10;
			settings.spamLevelMedWeight = 20;
			settings.spamLevelHighWeight = 30;
			settings.spamCheckBayesianFilteringWeight = 10;
			settings.spamCheckReverseDNSWeight = 10;
			settings.spamLevelLowAction = new ContentFilterAction2(false, "None", "");
			settings.spamLevelMedAction = new ContentFilterAction2(false, "None", "");
			settings.spamLevelHighAction = new ContentFilterAction2(false, "None", "");

			settings.autoCleanAllowUserOverride = true;
			settings.autoCleanOverrideActive = false;
			settings.autoCleanDomainSettings = new AutoCleanSetting[] { };

			settings.contentFilterGroups = new ContentFilterGroup[] { };
			settings.spamFilters = new SpamFilter[] { };

			settings.DisableMailingListDeliveryAfterXBounces = 5;
			settings.DisableMailingListDeliveryEnabled = true;
			settings.MailingListBaseUrlEnabled = false;
			settings.MailingListBaseUrl = string.Empty;

			settings.signatureCollection = new SignatureCollection();
			settings.signatureMappings = new SignatureMap[]{};
			settings.primarySignatureGuid = "";
			settings.allowUsersToOverridePrimarySignature = true;
		}

		/// <summary>
		/// Loads the settings from domainConfig.xml
		/// </summary>
		public void LoadSettings()
		{
			// Reads domainConfig.xml under the settings lock after Clear, so any element absent
			// from the file ends at its reset value. The top-level loop hands each known,
			// non-empty element to a section reader, which reads up to its own end tag. Unknown
			// elements are stepped through, so their children are seen here too and are ignored
			// unless they share a section name.
			string filePath = System.IO.Path.Combine(directory, "domainConfig.xml");
			List<SignatureMap> memberMaps = new List<SignatureMap>();

			lock (domainSettingsLockObj)
			{
				Clear();

				try
				{
					// Only a missing file is caught. Any other error, such as text that bool.Parse
					// or int.Parse rejects, propagates out of LoadSettings and so out of the
					// constructor. With no file, the alert profile clean-up does not run and
					// alertProfiles stays empty.
					using (XmlTextReader reader = new XmlTextReader(filePath))
					{
						// No resolver is set, so the reader does not fetch external DTDs or
						// entities named in the file.
						reader.XmlResolver = null;

						while (reader.Read())
						{
							// Empty elements are skipped because they carry nothing for a section
							// reader, so an empty section leaves the Clear values.
							if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
							{
								// Section names are compared lower-cased, so the file may use any
								// case for them.
								switch (reader.Name.ToLowerInvariant())
								{
									case "domainconfig":
										Load_DomainConfig(reader);
										break;
									case "ipaccesslist":
										Load_IPAccessList(reader);
										break;
									case "contentfiltergroups":
										// A malformed content filter section is ignored and the
										// groups keep their previous value, so the rest of the
										// file still loads.
										try
										{
											settings.contentFilterGroups = ContentFilterGroup.LoadGroupsFromXml(reader);
										}
										catch { }
										break;
									case "securityoverrride":				// Fix original typo
									case "securityoverride":
										Load_SecurityOverride(reader);
										break;
									case "spamoptions":
										Load_SpamOptions(reader);
										break;
									case "spamweights":
										Load_SpamWeights(reader);
										break;
									case "contentfilters":
										Load_OldContentFilters(reader);
										break;
									case "whitelist":
										LoadSection_WhiteList(reader);
										break;
									case "autocleanoptions":
										Load_AutoCleanOptions(reader);
										break;
									case "newuserdefaultsettings":
										Load_NewUserDefaultSettings(reader);
										break;
									case "popupalertitem":
										settings.popupAlerts.Add(PopupAlertItem.FromXML(reader));
										break;
									case "alertprofileitem":
										settings.alertProfiles.Add(AlertProfile.FromXML(reader));
										break;
									case "signatures":
										// A Signatures section replaces the collection Clear
										// created. Map entries are collected and assigned once,
										// after the loop.
										settings.signatureCollection = SignatureCollection.LoadFromXml(reader);
										break;
									case "signaturemap":
										SignatureMap loadedMap = SignatureMap.LoadFromXml(reader);
										if (loadedMap != null)
											memberMaps.Add(loadedMap);
										break;
								}
							}
						}

						settings.signatureMappings = memberMaps.ToArray();

						// Ensure a default alert profile exists
						if (settings.alertProfiles.Count == 0)
						{
							var defaultProfile = AlertProfile.GetDefaultAlertProfile();
							settings.alertProfiles.Add(defaultProfile);
						}
						else
						{
							// The same single-default rule as in SaveSettings: the first default
							// profile is renamed and any later defaults are removed.
							int count = 0;
							var removeList = new List<AlertProfile>();
							for (int i = 0; i < settings.alertProfiles.Count; i++)
							{
								if (settings.alertProfiles[i].IsDefaultProfile)
								{
									count += 1;
									if (count > 1)
									{
										removeList.Add(settings.alertProfiles[i]);
									}
									else
									{
										settings.alertProfiles[i].Name = "@DefaultNotifProfile";
									}
								}
							}

							foreach (var removeMe in removeList)
							{
								settings.alertProfiles.Remove(removeMe);
							}
						}
					}
				}
				catch (FileNotFoundException)
				{
				}
			}
		}

		/// <summary>
		/// Reads the DomainConfig section. Each element's name is remembered, and the text node
		/// after it is parsed into settings, until the closing DomainConfig tag. Elements with no
		/// text keep the values Clear set. Afterwards the method applies the shared-notes fallback
		/// and brings the mailing list database up to date.
		/// </summary>
		private void Load_DomainConfig(XmlTextReader reader)
		{
			// Both lists start empty so repeated eventGroup and restrictedEvent elements are not
			// added to earlier contents.
			settings.restrictedEvents = new System.Collections.Generic.List<int>();
			settings.eventGroups = new System.Collections.Generic.List<string>();

			bool notesLoaded = false;
			bool dbVersionLoaded = false;
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "domainconfig")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					// Only the latest element name is kept, and the next text node is matched
					// against it.
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "adi":
							// bool.Parse throws on anything other than true or false in any case,
							// which stops the whole load. allowUsersToOverridePrimarySignature
							// below uses TryParse instead, which sets false on bad text.
							settings.activeDirectoryIntegration = bool.Parse(reader.Value);
							break;
						case "allowuserstooverrideprimarysignature":
							bool.TryParse(reader.Value, out settings.allowUsersToOverridePrimarySignature);
							break;
						case "allowskinsettingforusers":
							settings.allowSkinSettingForUsers = bool.Parse(reader.Value);
							break;
						case "allowunlimitedautoresponders":
							settings.allowUnlimitedAutoResponders = bool.Parse(reader.Value);
							break;
						case "altsmtpportenabled":
							settings.altSmtpPortEnabled = bool.Parse(reader.Value);
							break;
						case "altsmtpport":
							settings.altSmtpPort = int.Parse(reader.Value);
							break;
						case "bypassforwardblacklist":
							settings.bypassForwardBlackList = bool.Parse(reader.Value);
							break;
						case "bypassgreylisting":
							settings.bypassGreyListing = bool.Parse(reader.Value);
							break;
						case "catchall":
							settings.catchAll = reader.Value;
							break;
						case "default5skin":
							settings.defaultSkin = reader.Value;
							break;
						case "domainurl":
							settings.domainUrl = reader.Value;
							break;
						// SaveSettings writes "overrideRedirect".
						case "overrideredirect":
							settings.overrideRedirect = bool.Parse(reader.Value);
							break;
						case "publicavailability":
							settings.publicAvailability = bool.Parse(reader.Value);
							break;
						case "redirectonlogout":
							settings.redirectOnLogout = bool.Parse(reader.Value);
							break;
						case "enableemailreports":
							settings.enableEmailReports = bool.Parse(reader.Value);
							break;
						case "enabledomainkeysigning":		// typo, but need for backwards compat
							settings.enableMailSigning = bool.Parse(reader.Value);
							break;
						case "enabledomainuserservicecontrol":
							settings.enableDomainUserServiceControl = bool.Parse(reader.Value);
							break;
						case "enablemailsigning":			// fixed spelling
							settings.enableMailSigning = bool.Parse(reader.Value);
							break;
						case "enabledomainkeysigning_da":	// mail alias name changed for generic mail signing
							settings.enableDomainKeySigning_DA = bool.Parse(reader.Value);
							break;
						case "enabledkimsigning_da":
							settings.enableDkimSigning_DA = bool.Parse(reader.Value);
							break;
						case "dkprivatekey":
							settings.domainKeysSettings.privateKey = reader.Value;
							break;
						case "dkpublickey":
							settings.domainKeysSettings.publicKey = reader.Value;
							break;
						case "dkselector":
							settings.domainKeysSettings.selector = reader.Value;
							break;
						case "dkcanonicalizationalgorithm":
							settings.domainKeysSettings.canonicalizationAlgorithm = reader.Value;
							break;
						case "dkimcanonicalizationalgorithm_body":
							settings.domainKeysSettings.dkimCanonicalizationAlgorithm_Body = reader.Value;
							break;
						case "dkimcanonicalizationalgorithm_header":
							settings.domainKeysSettings.dkimCanonicalizationAlgorithm_Header = reader.Value;
							break;
						case "dkimhashalgorithm":
							settings.domainKeysSettings.dkimHashAlgorithm = reader.Value;
							break;
						case "dkimheaderfieldoption":
							settings.domainKeysSettings.dkimHeaderFieldOption = reader.Value;
							break;
						case "dkimheaderfields":
							settings.domainKeysSettings.LoadHeaderFields(reader.Value);
							break;
						case "enablepopretrieval":
							settings.enablePopRetrieval = bool.Parse(reader.Value);
							break;
						case "enableimapretrieval":
							settings.enableIMAPRetrieval = bool.Parse(reader.Value);
							break;
						case "imapport":
							settings.imapPort = int.Parse(reader.Value);
							break;
						case "isenabled":
							settings.isEnabled = bool.Parse(reader.Value);
							break;
						case "issmtpauthenticationrequired":
							settings.isSmtpAuthRequired = bool.Parse(reader.Value);
							break;
						case "listcommandaddress":
							settings.listCommandAddress = reader.Value;
							break;
						case "ldap_disallowoptout":
							settings.ldapDisallowOptOut = bool.Parse(reader.Value);
							break;
						case "ldap_port":
							settings.ldapPort = int.Parse(reader.Value);
							break;
						// Recording that the version was present lets the check after the loop run
						// the upgrader when the file has no version at all.
						case "mailinglistdbversion":
							settings.mailingListDbVersion = int.Parse(reader.Value);
							dbVersionLoaded = true;
							break;
						case "maindomainadmin":
							settings.mainDomainAdmin = reader.Value;
							break;
						case "maxaliases":
							settings.maxAliases = int.Parse(reader.Value);
							break;
						case "maxdomainaliases":
							settings.maxDomainAliases = int.Parse(reader.Value);
							break;
						case "maxlists":
							settings.maxLists = int.Parse(reader.Value);
							break;
						case "maxmailboxsize":
							settings.maxMailboxSize = (int.Parse(reader.Value));
							break;
						case "maxmessages":
							settings.maxMessages = int.Parse(reader.Value);
							break;
						case "maxmessagesize":
							settings.maxMessageSize = int.Parse(reader.Value);
							break;
						case "maxrecipients":
							settings.maxRecipients = int.Parse(reader.Value);
							break;
						case "maxsize":
							settings.maxSize = int.Parse(reader.Value);
							break;
						case "maxusers":
							settings.maxUsers = int.Parse(reader.Value);
							break;
						case "maxpopretrievalaccounts":
							settings.maxPopRetrievalAccounts = int.Parse(reader.Value);
							break;
						case "maximapretrievalaccounts":
							settings.maxImapRetrievalAccounts = int.Parse(reader.Value);
							break;
						case "maxmessagesperhourenabled":
							settings.maxMessagesPerHourEnabled = bool.Parse(reader.Value);
							break;
						case "maxmessagesperhour":
							settings.maxMessagesPerHour = int.Parse(reader.Value);
							break;
						case "maxsmtpoutbandwidthperhourenabled":
							settings.maxSmtpOutBandwidthPerHourEnabled = bool.Parse(reader.Value);
							break;
						case "maxsmtpoutbandwidthperhour":
							settings.maxSmtpOutBandwidthPerHour = int.Parse(reader.Value);
							break;
						case "maxbouncesreceivedperhourenabled":
							settings.maxBouncesReceivedPerHourEnabled = bool.Parse(reader.Value);
							break;
						case "maxbouncesreceivedperhour":
							settings.maxBouncesReceivedPerHour = int.Parse(reader.Value);
							break;
						case "messagepriority":
							settings.messagePriority = int.Parse(reader.Value);
							break;
						case "messagepriorityenabled":
							settings.messagePriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_sizethreshold":
							settings.messagePriority_SizeThreshold = int.Parse(reader.Value);
							break;
						case "messagepriority_sizethresholdenabled":
							settings.messagePriority_SizeThresholdEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_sizethresholdpriority":
							settings.messagePriority_SizeThresholdPriority = int.Parse(reader.Value);
							break;
						case "messagepriority_autoresponderpriorityenabled":
							settings.messagePriority_AutoResponderPriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_autoresponderpriority":
							settings.messagePriority_AutoResponderPriority = int.Parse(reader.Value);
							break;
						case "messagepriority_bouncepriorityenabled":
							settings.messagePriority_BouncePriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_bouncepriority":
							settings.messagePriority_BouncePriority = int.Parse(reader.Value);
							break;
						case "messagepriority_emailreportpriorityenabled":
							settings.messagePriority_EmailReportPriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_emailreportpriority":
							settings.messagePriority_EmailReportPriority = int.Parse(reader.Value);
							break;
						case "messagepriority_eventemailpriorityenabled":
							settings.messagePriority_EventEmailPriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_eventemailpriority":
							settings.messagePriority_EventEmailPriority = int.Parse(reader.Value);
							break;
						case "messagepriority_mailinglistpriorityenabled":
							settings.messagePriority_MailingListPriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_mailinglistpriority":
							settings.messagePriority_MailingListPriority = int.Parse(reader.Value);
							break;
						case "messagepriority_firstretrypriorityenabled":
							settings.messagePriority_CustomRetry1PriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_firstretrypriority":
							settings.messagePriority_CustomRetry1Priority = int.Parse(reader.Value);
							break;
						case "messagepriority_firstretrynumber":
							settings.messagePriority_CustomRetry1Number = int.Parse(reader.Value);
							break;
						case "messagepriority_secondretrypriorityenabled":
							settings.messagePriority_CustomRetry2PriorityEnabled = bool.Parse(reader.Value);
							break;
						case "messagepriority_secondretrypriority":
							settings.messagePriority_CustomRetry2Priority = int.Parse(reader.Value);
							break;
						case "messagepriority_secondretrynumber":
							settings.messagePriority_CustomRetry2Number = int.Parse(reader.Value);
							break;
						case "eventgroup":
							settings.eventGroups.Add(reader.Value);
							break;
						case "popupalerttimeutc":
							settings.popupAlertTimeUTC = DateTime.FromBinary(long.Parse(reader.Value));
							break;
						case "popport":
							settings.popPort = int.Parse(reader.Value);
							break;
						case "primarysignatureguid":
							settings.primarySignatureGuid = reader.Value;
							break;
						// reloadAllUsers is read here but not written by SaveSettings; LoadConfig
						// acts on it.
						case "reloadallusers":
							settings.reloadAllUsers = bool.Parse(reader.Value);
							break;
						case "serverip":
							settings.serverIP = reader.Value;
							break;
						case "showcontentfilteringmenu":
							settings.showContentFilteringMenu = bool.Parse(reader.Value);
							break;
						case "showdomainaliasmenu":
							settings.showDomainAliasMenu = bool.Parse(reader.Value);
							break;
						case "showlistmenu":
							settings.showListMenu = bool.Parse(reader.Value);
							break;
						case "showimmenu":
							settings.showIMMenu = bool.Parse(reader.Value);
							break;
						case "enablefilestorage":
							settings.enableFileStorage = bool.Parse(reader.Value);
							break;
						case "enablegoogledriveintegration":
							settings.enableGoogleDriveIntegration = bool.Parse(reader.Value);
							break;
						case "disablemailinglistdeliveryenabled":
							settings.DisableMailingListDeliveryEnabled = bool.Parse(reader.Value);
							break;
						case "disablemailinglistdeliveryafterxbounces":
							settings.DisableMailingListDeliveryAfterXBounces = int.Parse(reader.Value);
							break;
						case "mailinglistbaseurl":
							settings.MailingListBaseUrl = reader.Value;
							break;
						case "mailinglistbaseurlenabled":
							settings.MailingListBaseUrlEnabled = bool.Parse(reader.Value);
							break;
						case "showspammenu":
							settings.showSpamMenu = bool.Parse(reader.Value);
							break;
						case "showuserreports":
							settings.showUserReports = bool.Parse(reader.Value);
							break;
						case "showdomainreports":
							settings.showDomainReports = bool.Parse(reader.Value);
							break;
						case "showcalendar":
							settings.showCalendar = bool.Parse(reader.Value);
							break;
						case "showcontacts":
							settings.showContacts = bool.Parse(reader.Value);
							break;
						case "shownotes":
							settings.showNotes = bool.Parse(reader.Value);
							break;
						case "syncml":
							settings.syncML = bool.Parse(reader.Value);
							break;
						case "enableews":
							settings.enableEWS = bool.Parse(reader.Value);
							break;
						case "footerenabled":
							settings.footerSettings.Enabled = bool.Parse(reader.Value);
							break;
						case "footertext":
							settings.footerSettings.FooterText = reader.Value;
							break;
						case "footerallowoverride":
							settings.footerSettings.AllowOverride = bool.Parse(reader.Value);
							break;
						case "footerapplytomailinglists":
							settings.footerSettings.ApplyToMailingLists = bool.Parse(reader.Value);
							break;
						case "showtasks":
							settings.showTasks = bool.Parse(reader.Value);
							break;
						case "carestrictionlevel":
							// Enum.Parse with ignoreCase set, so the stored name matches in any
							// case; an unknown name throws.
							settings.caRestrictionLevel = (CatchAllRestrictionLevel)Enum.Parse(typeof(CatchAllRestrictionLevel), reader.Value, true);
							break;
						case "smtpport":
							settings.smtpPort = int.Parse(reader.Value);
							break;
						case "restrictedevent":
							settings.restrictedEvents.Add(int.Parse(reader.Value));
							break;
						case "shared_calendars":
							settings.sharedCalendars = bool.Parse(reader.Value);
							break;
						case "shared_contacts":
							settings.sharedContacts = bool.Parse(reader.Value);
							break;
						case "shared_folders":
							settings.sharedFolders = bool.Parse(reader.Value);
							break;
						case "shared_notes":
							settings.sharedNotes = bool.Parse(reader.Value);
							notesLoaded = true;
							break;
						case "shared_tasks":
							settings.sharedTasks = bool.Parse(reader.Value);
							break;
						case "shared_globaladdresslist":
							settings.sharedGlobalAddressList = bool.Parse(reader.Value);
							break;
						case "synclicense":
							settings.syncLicense = SyncToolLicense.ConvertFromSaveString(reader.Value);
							break;
					}
				}
			}

			// If shared_notes is not in the settings file, use the value in shared_tasks, for backwards compatibility
			if (!notesLoaded)
				settings.sharedNotes = settings.sharedTasks;

			// Runs the mailing list database upgrader when the file had no version, the database
			// or its tables are missing, or the stored version is below the upgrader's current
			// one. The returned version goes into settings and is written on the next
			// SaveSettings. Any failure is swallowed and the previous version kept.
			try
			{
				EvbeDex.ZallaLio.MailStore.MailingLists.MailingListDatabaseUpgrader dbUpdater = new MailingListDatabaseUpgrader(
					directory, this);

				if (!dbVersionLoaded || !dbUpdater.DoesDBExistAndHaveTables() || settings.mailingListDbVersion < dbUpdater.GetCurrentVersion())
				{
					long newVal = dbUpdater.CreateOrUpdateDatabaseIfNecessary();

					settings.mailingListDbVersion = newVal;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Loads the Ip access list - currently not being used.
		/// </summary>
		/// <param name="reader"></param>
		private void Load_IPAccessList(XmlTextReader reader)
		{
			// Reads through the IPAccessList section and discards each address and type. These
			// elements are consumed here instead of reaching the top-level loop in LoadSettings.
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "ipaccesslist")
				{
					return;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "address":
							string addrVal = reader.Value;
							break;
						case "type":
							string type = reader.Value.ToUpperInvariant();
							break;
					}
				}
			}
		}

		/// <summary>
		/// Reads the spam forward and relay overrides up to the end tag named securityoverrride,
		/// the spelling SaveSettings writes. Enum.Parse is case-sensitive here, so an option must
		/// match a RelayForwardSpamType member exactly.
		/// </summary>
		private void Load_SecurityOverride(XmlTextReader reader)
		{
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "securityoverrride")
				{
					return;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "spamforwardoverrideactive":
							settings.spamForwardOverrideActive = bool.Parse(reader.Value);
							break;
						case "spamrelayoverrideactive":
							settings.spamRelayOverrideActive = bool.Parse(reader.Value);
							break;
						case "spamforwardoption":
							settings.spamForwardOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), reader.Value);
							break;
						case "spamrelayoption":
							settings.spamRelayOption = (RelayForwardSpamType)Enum.Parse(typeof(RelayForwardSpamType), reader.Value);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Action elements go to ContentFilterAction2.LoadFromXml as soon as their start tag is
		/// seen, together with the lower-cased name that closes them. The weights and the override
		/// flag come from text nodes.
		/// </summary>
		private void Load_SpamOptions(XmlTextReader reader)
		{
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "spamoptions")
				{
					return;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
					switch (element.ToLowerInvariant())
					{
						case "spamlevellowaction":
							settings.spamLevelLowAction = ContentFilterAction2.LoadFromXml(reader, "spamlevellowaction");
							break;
						case "spamlevelmedaction":
							settings.spamLevelMedAction = ContentFilterAction2.LoadFromXml(reader, "spamlevelmedaction");
							break;
						case "spamlevelhighaction":
							settings.spamLevelHighAction = ContentFilterAction2.LoadFromXml(reader, "spamlevelhighaction");
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "overrideactive":
							settings.spamCheckOverrideActive = bool.Parse(reader.Value);
							break;
						case "spamlevellowweight":
							settings.spamLevelLowWeight = int.Parse(reader.Value);
							break;
						case "spamlevelmedweight":
							settings.spamLevelMedWeight = int.Parse(reader.Value);
							break;
						case "spamlevelhighweight":
							settings.spamLevelHighWeight = int.Parse(reader.Value);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Sets default weights for a spam setup
		/// </summary>
		/// <param name="bayes"></param>
		/// <param name="spf"></param>
		/// <param name="dk"></param>
		/// <param name="dkim"></param>
		/// <param name="rdns"></param>
		/// <param name="rbls"></param>
		public void ResetSpamWeights(BayesianSettings bayes, global::ZallaLio.Config.Spam.SPF_Settings spf, global::ZallaLio.Config.Spam.DK_Settings dk, global::ZallaLio.Config.Spam.DK_Settings dkim, global::ZallaLio.Config.Spam.ReverseDnsSettings rdns, List<Ip4rLookup> rbls, int low, int med, int high)
		{
			// Copies the given weights into new settings objects rather than keeping the passed
			// ones, so later edits on either side do not reach the other. spamFilters is replaced
			// with one filter per lookup in rbls, the three level weights are set as given, and
			// the result is saved at once through SaveSettings.
			settings.spamLevelLowWeight = low;
			settings.spamLevelMedWeight = med;
			settings.spamLevelHighWeight = high;
			settings.spamCheckBayesianFilteringWeight = bayes.FilteringWeight;
			settings.spamCheckReverseDNSWeight = rdns.Weight;
			settings.spfSettings = new global::ZallaLio.Config.Spam.SPF_Settings()
									{
										enabled = spf.enabled,
										smtpEnabled = spf.smtpEnabled,
										smtpOutEnabled = spf.smtpOutEnabled,
										wtFail = spf.wtFail,
										wtNeutral = spf.wtNeutral,
										wtNone = spf.wtNone,
										wtNoRecord = spf.wtNoRecord,
										wtPass = spf.wtPass,
										wtPermError = spf.wtPermError,
										wtSoftFail = spf.wtSoftFail,
										wtTempError = spf.wtTempError
									};

			settings.dkimSettings = new global::ZallaLio.Config.Spam.DK_Settings()
									{
										enabled = dkim.enabled,
										MaxKeySize = dkim.MaxKeySize,
										MaxMessageSign = dkim.MaxMessageSign,
										MaxMessageVerify = dkim.MaxMessageVerify,
										wtFail = dkim.wtFail,
										wtNone = dkim.wtNone,
										wtPass = dkim.wtPass
									};

			settings.dkSettings = new global::ZallaLio.Config.Spam.DK_Settings()
									{
										enabled = dk.enabled,
										MaxKeySize = dk.MaxKeySize,
										MaxMessageSign = dk.MaxMessageSign,
										MaxMessageVerify = dk.MaxMessageVerify,
										wtFail = dk.wtFail,
										wtNone = dk.wtNone,
										wtPass = dk.wtPass
									};

			// Each lookup becomes a SpamFilter carrying its name, description and weight. An empty
			// rbls list leaves no extra filters, and SaveSettings writes the built-in checks
			// separately.
			settings.spamFilters = (from r in rbls select new SpamFilter(new SpamCheck(r.name, r.description), r.weight)).ToArray();

			SaveSettings();
		}

		/// <summary>
		///     Loads the spam weights from the domain's settings.
		/// </summary>
		private void Load_SpamWeights(XmlTextReader reader)
		{
			// Reads each SpamWeight pair and routes it by lower-cased name. Bayesian and reverse
			// DNS weights set their fields and are also added as filters. SPF, DK and DKIM result
			// names set the matching weight fields. Any other name updates an existing filter of
			// that name or adds a new one.
			string element = "";
			string name = "";
			int weight = 0;
			var newFilters = new List<SpamFilter>();

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "spamweights")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
					if (element.ToLowerInvariant() == "spamweight")
					{
						if (Load_SpamWeight(reader, out name, out weight))
						{
							switch (name.ToLowerInvariant())
							{
								case "bayesian filtering":
									settings.spamCheckBayesianFilteringWeight = weight;
									newFilters = new List<SpamFilter>(settings.spamFilters);
									newFilters.Add(new SpamFilter(new SpamCheck(name, ""), weight));
									settings.spamFilters = newFilters.ToArray();
									break;
								case "reverse dns lookup":
									settings.spamCheckReverseDNSWeight = weight;
									newFilters = new List<SpamFilter>(settings.spamFilters);
									newFilters.Add(new SpamFilter(new SpamCheck(name, ""), weight));
									settings.spamFilters = newFilters.ToArray();
									break;
								case "_spf_pass":
									if (settings.spfSettings.wtPass > 0)	// Used to be passed as a positive
										settings.spfSettings.wtPass *= -1;
									settings.spfSettings.wtPass = weight;
									break;
								case "_spf_fail":
									settings.spfSettings.wtFail = weight;
									break;
								case "_spf_softfail":
									settings.spfSettings.wtSoftFail = weight;
									break;
								case "_spf_neutral":
									settings.spfSettings.wtNeutral = weight;
									break;
								case "_spf_none":
									settings.spfSettings.wtNone = weight;
									break;
								case "_spf_norecord":
									settings.spfSettings.wtNoRecord = weight;
									break;
								case "_spf_temperror":
									settings.spfSettings.wtTempError = weight;
									break;
								case "_spf_permerror":
									settings.spfSettings.wtPermError = weight;
									break;
								case "_dk_pass":
									if (settings.dkSettings.wtPass > 0)		// Used to be passed as a positive
										settings.dkSettings.wtPass *= -1;
									settings.dkSettings.wtPass = weight;
									break;
								case "_dk_fail":
									settings.dkSettings.wtFail = weight;
									break;
								case "_dk_none":
									settings.dkSettings.wtNone = weight;
									break;
								case "_dkim_pass":
									if (settings.dkimSettings.wtPass > 0)		// Used to be passed as a positive
										settings.dkimSettings.wtPass *= -1;
									settings.dkimSettings.wtPass = weight;
									break;
								case "_dkim_fail":
									settings.dkimSettings.wtFail = weight;
									break;
								case "_dkim_none":
									settings.dkimSettings.wtNone = weight;
									break;
								default:
									// Names are compared trimmed and lower-cased, so a stored name
									// that differs from an existing filter only in case or spacing
									// updates that filter's weight instead of adding a second one.
									var loaded = false;
									foreach (var spamFilter in settings.spamFilters)
									{
										if (spamFilter.check.name.ToLowerInvariant().Trim() == name.Trim().ToLowerInvariant())
										{
											spamFilter.check.weight = weight;
											loaded = true;
											break;
										}
									}
									if (!loaded)
									{
										newFilters = new List<SpamFilter>(settings.spamFilters);
										newFilters.Add(new SpamFilter(new SpamCheck(name, ""), weight));
										settings.spamFilters = newFilters.ToArray();
									}
									break;
							}
						}
					}
				}
			}

			// Backwards compatibility - add the _s tag if any of its setting are not zero
			int spfValue = settings.spfSettings.wtFail + settings.spfSettings.wtSoftFail + settings.spfSettings.wtNeutral +
						   settings.spfSettings.wtNone + settings.spfSettings.wtNoRecord + settings.spfSettings.wtTempError +
						   settings.spfSettings.wtPermError - settings.spfSettings.wtPass;
			// The copy is taken once, so the _DK and _DKIM additions below keep an _SPF filter
			// added just before. The sums count pass weights as negative: wtFail 10 with wtPass -5
			// gives 10 - (-5) = 15, which adds _SPF with weight 0. When every SPF weight is 0 the
			// sum is 0 and nothing is added.
			newFilters = new List<SpamFilter>(settings.spamFilters);
			if (spfValue != 0)
			{
				newFilters.Add(new SpamFilter(new SpamCheck("_SPF", "Verifies the sender is sending the message from a trusted server"), 0));
				settings.spamFilters = newFilters.ToArray();
			}
			int dkValue = settings.dkSettings.wtFail + settings.dkSettings.wtNone - settings.dkSettings.wtPass;
			if (dkValue != 0)
			{
				newFilters.Add(new SpamFilter(new SpamCheck("_DK", "Verifies the sender and the integrity of the message"), 0));
				settings.spamFilters = newFilters.ToArray();
			}
			int dkimValue = settings.dkimSettings.wtFail + settings.dkimSettings.wtNone - settings.dkimSettings.wtPass;
			if (dkimValue != 0)
			{
				newFilters.Add(new SpamFilter(new SpamCheck("_DKIM", "Verifies the sender and the integrity of the message"), 0));
				settings.spamFilters = newFilters.ToArray();
			}
		}

		/// <summary>
		/// Reads one SpamWeight element's name and weight, stopping at its end tag. It returns
		/// false when the name is missing or blank, so the caller skips unnamed entries. A weight
		/// that int.Parse rejects throws.
		/// </summary>
		private bool Load_SpamWeight(XmlTextReader reader, out string name, out int weight)
		{
			string element = "";
			name = "";
			weight = 0;

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "spamweight")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "name":
							name = reader.Value.Trim();
							break;
						case "weight":
							weight = int.Parse(reader.Value);
							break;
					}
				}
			}
			return name.Length > 0;
		}

		/// <summary>
		/// Builds a new array from each AutoCleanOption child and replaces the domain's options
		/// with it at the end, so options not in the file are dropped. The two flags come from text
		/// nodes.
		/// </summary>
		private void Load_AutoCleanOptions(XmlTextReader reader)
		{
			List<AutoCleanSetting> newItems = new List<AutoCleanSetting>();
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "autocleanoptions")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
					switch (element.ToLowerInvariant())
					{
						case "autocleanoption":
							newItems.Add(AutoCleanSetting.LoadFromXml(reader, "autocleanoption"));
							break;
					}
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "allowuseroverride":
							settings.autoCleanAllowUserOverride = bool.Parse(reader.Value);
							break;
						case "overrideactive":
							settings.autoCleanOverrideActive = bool.Parse(reader.Value);
							break;
					}
				}
			}
			settings.autoCleanDomainSettings = newItems.ToArray();
		}

		/// <summary>
		/// Fills a fresh DefaultUserSettings from the section, then resolves the stored user group
		/// Guids against the domain's UserGroups. The local named settings hides the field, so the
		/// domain settings are reached through this.settings. Values missing from the file keep
		/// DefaultUserSettings' own defaults.
		/// </summary>
		private void Load_NewUserDefaultSettings(XmlTextReader reader)
		{
			DefaultUserSettings settings = new DefaultUserSettings();
			var userGroupGuids = new List<string>();
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "newuserdefaultsettings")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "blockimages":
							settings.blockImages = bool.Parse(reader.Value);
							break;
						case "syncpanels":
							settings.syncPanels = bool.Parse(reader.Value);
							break;
						case "autopreview":
							settings.previewAutoPreview = bool.Parse(reader.Value);
							break;
						case "previewautomarkasread":
							settings.previewAutoMarkAsRead = bool.Parse(reader.Value);
							break;
						case "previewonright":
							settings.previewOnRight = bool.Parse(reader.Value);
							break;
						case "usepreviewpane":
							settings.previewUsePreview = bool.Parse(reader.Value);
							break;
						case "openmessageinwindow":
							settings.openMessageInWindow = bool.Parse(reader.Value);
							break;
						case "popupcalendars":
							settings.popupCalendars = bool.Parse(reader.Value);
							break;
						case "popupcontacts":
							settings.popupContacts = bool.Parse(reader.Value);
							break;
						case "popupnotes":
							settings.popupNotes = bool.Parse(reader.Value);
							break;
						case "popuptasks":
							settings.popupTasks = bool.Parse(reader.Value);
							break;
						case "incomingmessageformat":
							settings.viewMessagesAs = reader.Value;
							break;
						case "incomingmessagesort":
							settings.sortBy = MailSettingsConversions.StringToMessageSortingOptions(reader.Value);
							break;
						case "incomingmessagesortdescending":
							settings.sortDescending = bool.Parse(reader.Value);
							break;
						case "mailboxsize":
							settings.MailboxSize = int.Parse(reader.Value);
							break;
						case "messagesperpage":
							settings.messagesPerPage = int.Parse(reader.Value);
							break;
						case "upcomingeventsduration":
							settings.upcomingEventsDuration = int.Parse(reader.Value);
							break;
						case "refreshrateinminutes":
							settings.messageRefreshRateInSeconds = int.Parse(reader.Value);
							break;
						case "disablereminders":
							settings.disableReminders = bool.Parse(reader.Value);
							break;
						case "autopopupreminders":
							settings.autoPopupReminders = bool.Parse(reader.Value);
							break;
						case "enablesounds":
							settings.enableSounds = bool.Parse(reader.Value);
							break;
						case "eventgroup":
							settings.eventGroups.Add(reader.Value);
							break;
						case "autorespondondirectmailonly":
							settings.autoRespondOnDirectMailOnly = bool.Parse(reader.Value);
							break;
						case "newmessageformat":
							settings.composeMethod = reader.Value;
							break;
						case "newmessageencoding":
							settings.textEncoding = int.Parse(reader.Value);
							break;
						case "composefont":
							settings.composeFont = reader.Value;
							break;
						case "composefontsize":
							settings.composeFontSize = reader.Value;
							break;
						case "savesentitems":
							settings.saveCopyAsSent = bool.Parse(reader.Value);
							break;
						case "popupnewmessage":
							settings.popupNewMessage = bool.Parse(reader.Value);
							break;
						case "closemessage":
							settings.closeMessage = bool.Parse(reader.Value);
							break;
						case "requestreceipts":
							settings.requestReceipts = bool.Parse(reader.Value);
							break;
						case "autotrustrecipients":
							settings.autoTrustRecipients = bool.Parse(reader.Value);
							break;
						case "enabledomainkeysigning":
							settings.enableDomainKeySigning = bool.Parse(reader.Value);
							break;
						case "autosavedrafttime":
							settings.autoSaveDraftTime = int.Parse(reader.Value);
							break;
						case "embedreplies":
							settings.embedReplies = bool.Parse(reader.Value);
							break;
						case "forwardingmethod":
							settings.forwardAs = reader.Value;
							break;
						case "replyheadertype":
							settings.headerDisplay = MailSettingsConversions.StringToHeaderDisplayOptions(reader.Value);
							break;
						case "replyindicator":
							settings.replyMessageIndicator = reader.Value;
							break;
						case "plusaddressingenabled":
							settings.plusAddressingEnabled = bool.Parse(reader.Value);
							break;
						case "plusaddressingfolder":
							settings.plusAddressingFolder = reader.Value;
							break;
						case "maxmessagessentperhourenabled":
							settings.maxMessagesSentPerHourEnabled = bool.Parse(reader.Value);
							break;
						case "maxmessagessentperhour":
							settings.maxMessagesSentPerHour = int.Parse(reader.Value);
							break;
						case "maxsmtpoutbandwidthperhourenabled":
							settings.maxSmtpOutBandwidthPerHourEnabled = bool.Parse(reader.Value);
							break;
						case "maxsmtpoutbandwidthperhour":
							settings.maxSmtpOutBandwidthPerHour = int.Parse(reader.Value);
							break;
						case "scrollmenu":
							settings.scrollMenu = bool.Parse(reader.Value);
							break;
						case "enableanimations":
							settings.enableAnimations = bool.Parse(reader.Value);
							break;
						case "timezone":
							settings.timeZoneIndex = int.Parse(reader.Value);
							break;
						case "spellcheckdictionary":
							settings.dictionaryLanguage = reader.Value;
							break;
						case "startuppage":
							settings.startupPage = reader.Value;
							break;
						case "bypassgreylist":
							settings.disableGreylisting = bool.Parse(reader.Value);
							break;
						case "servicelevelmap":
							settings.serviceLevelMap = (UserServicePermissions)int.Parse(reader.Value);
							break;
						case "deleteonforward":
							settings.deleteMailOnForward = bool.Parse(reader.Value);
							break;
						case "forwardingaddress":
							settings.forwardingAddress = reader.Value;
							break;
						case "forwardoption":
							settings.spamForwardOption = reader.Value;
							break;
						case "authtype":
							settings.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), reader.Value, true);
							break;
						case "deletedmessageaction":
							settings.DeletedMessageAction = reader.Value;
							break;
						case "hidefromldap":
							settings.HideFromLdap = bool.Parse(reader.Value);
							break;
						case "windowsdomainname":
							settings.WindowsDomainName = reader.Value;
							break;
						case "windowsdomainou":
							settings.WindowsDomainOU = reader.Value;
							break;
						case "usergroup":
							userGroupGuids.Add(reader.Value);
							break;
						case "enablepopretrieval":
							settings.enablePopRetrieval = bool.Parse(reader.Value);
							break;
						case "enableimapretrieval":
							settings.enableImapRetrieval = bool.Parse(reader.Value);
							break;
						case "lockpassword":
							settings.lockPassword = bool.Parse(reader.Value);
							break;
					}
				}
			}
			this.settings.NewUserDefaultSettings = settings;


			List<CustomUserGroup> userGroupList = new List<CustomUserGroup>();
			// Guids are walked from last to first, so groups end up in reverse file order: a file
			// listing A then B gives B, A. The comparison ignores case, and Guids with no matching
			// custom group are dropped. Reading UserGroups here loads the group file if it has not
			// been read yet.
			for (int i = userGroupGuids.Count - 1; i >= 0; i--)
			{
				foreach (UserGroup group in UserGroups.CustomUserGroups)
				{
					if (userGroupGuids[i].ToLowerInvariant() == group.Guid.ToLowerInvariant())
					{
						userGroupList.Add(new CustomUserGroup(group.Guid, group.Name, group.UserNames));
					}
				}
			}
			this.settings.NewUserDefaultSettings.UserGroups = userGroupList.ToArray();
		}

		/// <summary>
		/// Collects address, domain and ip entries, trimmed and non-blank, into one list in file
		/// order and passes it to emailWhitelist.SetList, replacing the previous whitelist.
		/// </summary>
		private void LoadSection_WhiteList(XmlTextReader reader)
		{
			List<string> newWhiteList = new List<string>();
			string element = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "whitelist")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "address":
							if (reader.Value.Trim().Length > 0)
								newWhiteList.Add(reader.Value.Trim());
							break;
						case "domain":
							if (reader.Value.Trim().Length > 0)
								newWhiteList.Add(reader.Value.Trim());
							break;
						case "ip":
							if (reader.Value.Trim().Length > 0)
								newWhiteList.Add(reader.Value.Trim());
							break;
					}
				}
			}

			settings.emailWhitelist.SetList(newWhiteList.ToArray());
		}

		/// <summary>
		/// Converts a legacy ContentFilters section into at most one new ContentFilterGroup,
		/// appended to the existing groups. Each field takes its last value in the section, so a
		/// section holding several old filters yields one group built from the final values.
		/// </summary>
		private void Load_OldContentFilters(XmlTextReader reader)
		{
			string element = "";

			string name = "";
			string searchString = "";
			string field = "";
			string type = "";
			string action = "";
			string actionArgument = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "contentfilters")
				{
					break;
				}
				else if (reader.NodeType == XmlNodeType.Element)
				{
					element = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (element.ToLowerInvariant())
					{
						case "searchstring":
							searchString = reader.Value.Trim();
							break;
						case "threshold":
							int threshold = Convert.ToInt32(reader.Value);
							break;
						case "field":
							field = reader.Value;
							break;
						case "type":
							type = reader.Value.ToLowerInvariant();
							break;
						case "action":
							action = reader.Value;
							break;
						case "actionargument":
							actionArgument = reader.Value;
							break;

					}
				}
			}

			if (type == "doesntcontain" || type == "doesntequal")
			{
				// The way content filters work changed.  Our new commands are not equivalent to how
				// everything worked in the old versions; leave those settings alone.
				return;
			}

			bool itemGood = true;
			// The new group's id is one above the highest existing id, and at least 1: existing
			// ids 1 and 4 give 5, and no groups give 1. Its name joins the old match type and the
			// search text, as in contains: offer.
			int highestId = 1;
			var newGroups = new List<ContentFilterGroup>();
			foreach (ContentFilterGroup item in settings.contentFilterGroups)
			{
				if (item.id >= highestId)
					highestId = item.id + 1;
				newGroups.Add(item);
			}

			ContentFilterGroup group = new ContentFilterGroup(highestId, type + ": " + searchString);

			// Each known old field becomes one contains filter on the matching new field. Any
			// other field marks the item bad, and no group is added.
			switch (field.ToLowerInvariant())
			{
				case "subject":
					group.filters = new ContentFilter2[] { new ContentFilter2("WordsInSubject", "contains") };
					break;
				case "fromaddress":
					group.filters = new ContentFilter2[] { new ContentFilter2("WordsInFrom", "contains") };
					break;
				case "bodytext":
					group.filters = new ContentFilter2[] { new ContentFilter2("WordsInBody", "contains") };
					break;
				case "toaddress":
					group.filters = new ContentFilter2[] { new ContentFilter2("WordsInTo", "contains") };
					break;
				case "sender":
					group.filters = new ContentFilter2[] { new ContentFilter2("FromAddress", "contains") };
					break;
				case "headertext":
					group.filters = new ContentFilter2[] { new ContentFilter2("WordsInHeaders", "contains") };
					break;
				case "sendingserverip":
					group.filters = new ContentFilter2[] { new ContentFilter2("SendingServerIP", "contains") };
					break;
				default:
					itemGood = false;
					break;
			}

			// The search text is attached only when a filter was made and the text is not empty.
			if (itemGood && group.filters.Length == 1 && searchString.Length > 0)
			{
				group.filters[0].searchArguments = new string[] { searchString };
			}

			// Each known old action maps to one enabled action of the new type; forward and move
			// keep their argument. An unknown action also drops the group.
			switch (action.ToLowerInvariant())
			{
				case "deletemessage":
					group.actions = new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.Delete.ToString(), "") };
					break;
				case "forwardmessage":
					group.actions = new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.Forward.ToString(), actionArgument) };
					break;
				case "bouncemessagetosender":
					group.actions = new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.Bounce.ToString(), "") };
					break;
				case "movetofolder":
					group.actions = new ContentFilterAction2[] { new ContentFilterAction2(true, ContentFilterActionType2.MoveToFolder.ToString(), actionArgument) };
					break;
				default:
					itemGood = false;
					break;
			}

			if (itemGood)
				newGroups.Add(group);

			// The array is rebuilt even when no group was added; it then holds the same groups as
			// before.
			settings.contentFilterGroups = newGroups.ToArray();
		}

		// End loading and saving settings



		/// <summary>
		/// Adds an alias to the current domain
		/// </summary>
		/// <param name="name">Name of the alias</param>
		/// <param name="aliasTargetList">List of mailboxes getting this email</param>
		public bool AddAlias(string name, string[] aliasTargetList, bool bypassGreylisting)
		{
			// Creates the alias files, adds the name to the account list and saves it, puts the
			// alias in both in-memory collections and fires the alias-created event. The
			// reserved-name check throws outside the try, so that exception reaches the caller;
			// every other failure returns false.
			Alias @alias = null;

			if (name.Trim().ToLowerInvariant() == "_other")
				throw new Exception("The username _other is reserved in ZallaLio");

			try
			{
				// Holding addressesLockObj across the existence check and the registration stops
				// two callers from creating the same name. AccountList.Exists is tested before
				// Alias.Create, so a taken name never gets alias files made.
				lock (addressesLockObj)
				{
					// Ensure the alias doesn't already exist
					if (AccountList.Exists(name) || !Alias.Create(GetAliasDirectory(name), name, aliasTargetList, bypassGreylisting, out alias))
					{
						// Alias already exists
						return false;
					}

					AccountList.AddAlias(name);
					AccountList.Save(AccountListXmlPath);

					aliasList.Add(alias);
					aliasDict.Add(alias.GetHashKey(), alias);

					// Targets are joined one per line for the event's aliasaddresses argument. A
					// failure while firing is swallowed, so the alias stays created.
					StringBuilder tempString = new StringBuilder();
					foreach (string tempStr in aliasTargetList)
						tempString.AppendLine(tempStr);

					// Create event
					try
					{
						List<EventArgument> evt = new List<EventArgument>();
						evt.Add(new EventArgumentString("aliasname", name));
						evt.Add(new EventArgumentString("aliasaddresses", tempString.ToString()));
						evt.Add(new EventArgumentString("domain", this.name));
						Mailman.Get().eventManager.FireEvent(20006, evt);
					}
					catch
					{
					}
				}
			}
			catch
			{
				// Could not create the alias
				return false;
			}

			return true;
		}

		/// <summary>
		/// Updates an alias
		/// </summary>
		/// <param name="name">Name of the alias to update</param>
		/// <param name="updatedAliasList">The new list of mailboxes that the alias will forward to</param>
		public void UpdateAlias(string name, string[] updatedAliasList, bool bypassGreyListing)
		{
			// Finds the alias by case-insensitive name in aliasList, where a later match replaces
			// an earlier one, then sets its greylist flag and targets and saves the alias file. It
			// throws when no alias has that name, and it changes neither the account list nor
			// aliasDict.
			Alias @alias = null;

			foreach (Alias current in aliasList)
				if (current.Name.ToUpperInvariant() == name.ToUpperInvariant())
					alias = current;

			if (alias == null)
				throw new Exception("Alias '" + name + "' does not exist");

			alias.BypassGreylist = bypassGreyListing;
			alias.AliasTargetList = updatedAliasList;
			alias.Save();
		}

		/// <summary>
		/// Deletes an alias
		/// </summary>
		/// <param name="name"></param>
		public void DeleteAlias(string name)
		{
			// GetAlias must succeed first: an unknown name, or a disposable alias past its expiry,
			// returns without removing anything. Otherwise the targets are captured for the event,
			// and the alias is removed from aliasDict, aliasList and the saved account list before
			// its folder is deleted.
			Alias @alias = null;
			string directory = "";

			if (!GetAlias(name, out alias)) return;

			//Create alias event
			StringBuilder tempString = new StringBuilder();
			foreach (string tempStr in alias.AliasTargetList)
				tempString.AppendLine(tempStr);

			lock (addressesLockObj)
			{
				aliasDict.Remove(Alias.GetHashKey(name));

				// Only the first case-insensitive match is removed from the list.
				for (int i = 0; i < aliasList.Count; i++)
				{
					if (name.ToUpperInvariant() == aliasList[i].Name.ToUpperInvariant())
					{
						aliasList.RemoveAt(i);
						break;
					}
				}

				this.AccountList.RemoveAlias(name);
				this.AccountList.Save(AccountListXmlPath);

				// The whole alias folder is deleted recursively, including its stored files.
				directory = GetAliasDirectory(name);

				if (Directory.Exists(directory))
					Directory.Delete(directory, true);

				// Create event
				try
				{
					List<EventArgument> evt = new List<EventArgument>();
					evt.Add(new EventArgumentString("aliasname", name));
					evt.Add(new EventArgumentString("aliasaddresses", tempString.ToString()));
					evt.Add(new EventArgumentString("domain", this.name));
					Mailman.Get().eventManager.FireEvent(20007, evt);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Gets an alias with the specified name
		/// </summary>
		/// <param name="name">Alias name</param>
		/// <param name="alias">Output parameter for the alias object</param>
		/// <returns>True if the alias was found, otherwise false</returns>
		public bool GetAlias(string name, out Alias alias)
		{
			// Looks the alias up by key and loads it on first access. A disposable alias compares
			// its expiry with local time. Once expired, the lookup returns false with a null out
			// value, although the alias stays registered.
			string key = Alias.GetHashKey(name);
			alias = null;

			if (!aliasDict.ContainsKey(key))
				return false;
			else
			{
				alias = aliasDict[key];

				if (!alias.IsLoaded)
					alias.Load();

				// A disposable address is gone once it expires.
				if (alias.IsDisposable && alias.DisposeExpireTime <= DateTime.Now)
				{
					alias = null;
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// When we create a domain, this gets all users so we can save the config data and email address list text file
		/// </summary>
		private void LoadAllUsers()
		{
			// Loads each user not yet loaded, in list order, and marks the set as loaded so
			// UsersArr skips this step afterwards.
			for (int i = 0; i < userList.Count; i++)
				if (!userList[i].IsLoaded)
					userList[i].Load();

			allUsersLoaded = true;
		}

		/// <summary>
		/// Returns a list of users that match the search string.
		/// </summary>
		public User[] ListUsers(string searchStr)
		{
			// Asks the account list for matching names and keeps only names with a User in
			// usersDict, so names whose User could not be built in the constructor are left out.
			// Users are returned as they sit in the dictionary, without loading.
			List<User> siteUsers = new List<User>();
			string[] userNames = new string[0];
			string key;

			lock (addressesLockObj)
			{
				foreach (string userName in AccountList.SearchUsers(searchStr))
				{
					key = User.GetHashKey(userName);
					if (usersDict.ContainsKey(key))
						siteUsers.Add(usersDict[key]);
				}
			}

			return siteUsers.ToArray();
		}

		/// <summary>
		/// When we create a domain, this gets all aliases so we can create the config data file
		/// </summary>
		private void LoadAllAliases()
		{
			// Mirrors LoadAllUsers for aliases and sets allAliasesLoaded for AliasArr.
			for (int i = 0; i < aliasList.Count; i++)
				if (!aliasList[i].IsLoaded)
					aliasList[i].Load();

			allAliasesLoaded = true;
		}


		/// <summary>
		/// Returns a list of aliases that match the search string.
		/// </summary>
		public Alias[] ListAlias(string searchStr)
		{
			// Searches the account list for alias names and returns the matching registered Alias
			// objects in the order the search gives them.
			List<Alias> siteAliases = new List<Alias>();
			string[] aliasNames = new string[0];
			string key;

			lock (addressesLockObj)
			{
				foreach (string aliasName in AccountList.SearchAliases(searchStr))
				{
					key = User.GetHashKey(aliasName);
					if (aliasDict.ContainsKey(key))
						siteAliases.Add(aliasDict[key]);
				}
			}

			return siteAliases.ToArray();
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">The domain name.  Must be a unique name within ZallaLio.</param>
		/// <param name="rootDirectory">The directory where application data will be saved for this new domain.</param>
		public Domain(string name, string rootDirectory, AccountList accountList)
		{
			// The order matters. Settings load first, then users and aliases are built from the
			// account list without loading, then mailing lists. LoadConfig comes next because it
			// drops mailbox entries for names not in usersDict. The stats frame is created last,
			// since AddStat needs it.
			this.name = name;
			this.directory = rootDirectory;

			// Assume that not all users have been loaded.
			this.allUsersLoaded = false;

			// Stored directly, so the AccountList property reads the file only when null was
			// passed.
			this.accountList = accountList;

			LoadSettings();

			// Load users
			User user;
			string userDirectory;
			// A failure for one account, such as a duplicate key in usersDict, is swallowed so the
			// others still load. The skipped account stays in the account list but has no User
			// object.
			foreach (AccountItem account in accountList.UserList)
			{
				try
				{
					userDirectory = GetUserDirectory(account.name);

					user = new User(userDirectory, account.name, name);
					usersDict.Add(user.GetHashKey(), user);
					userList.Add(user);
				}
				catch (Exception)
				{
				}
			}

			// Load aliases
			Alias alias;
			foreach (AccountItem account in accountList.AliasList)
			{
				try
				{
					userDirectory = GetAliasDirectory(account.name);

					alias = new Alias(account.name, userDirectory);
					aliasDict.Add(alias.GetHashKey(), alias);
					aliasList.Add(alias);
				}
				catch (Exception)
				{
				}
			}

			try
			{
				// Without a mailing list database there are no lists. A failure building one
				// manager skips that list, and a failure reading the database leaves listDict with
				// whatever was added so far.
				if (File.Exists(System.IO.Path.Combine(Path, "mailinglist.db")))
				{
					// Load mailing list.  DO NOT GET LIST FROM ACCOUNTLIST!! Mailing lists can be accessed without knowing all ohter list names, so it is not cached in the AccountList
					var listRepo = new EvbeDex.ZallaLio.MailStore.MailingLists.Data.MailingListRepository(Path);
					var lists = listRepo.GetAll();

					foreach (var list in lists)
					{
						try
						{
							MailingListManager manager = new MailingListManager(Path, list.ListAddress, this);
							listDict.Add(MailingListManager.GetHashKey(list.ListAddress), manager);
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch
			{
			}

			LoadConfig();

			// The first frame uses the current UTC slot, computed the same way
			// HandleFrameTransition computes later ones.
			DateTime time = DateTime.UtcNow;
			int slot = DomainStatManager.CalculateSlotOffset(time.Day, time.Hour, time.Minute);
			currentStatsFrame = new DomainStatsFrame(time.Year, time.Month, slot);
		}

		public override string ToString()
		{
			return name;
		}

		/// <summary>
		/// Gets the hash key for this domain
		/// </summary>
		/// <returns>Domain hash key</returns>
		public string GetHashKey()
		{
			// Upper-cased with the invariant culture, the same form the static GetHashKey
			// produces, so a domain object and a bare domain name give equal keys.
			return name.ToUpperInvariant();
		}

		/// <summary>
		/// Add a new user to this domain.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="fullName"></param>
		/// <param name="password"></param>
		/// <param name="description"></param>
		/// <param name="securityFlags"></param>
		/// <param name="maxMailboxSize"></param>
		/// <returns></returns>
		public bool AddUser(string userName, string fullName, string password, SecurityFlags securityFlags, bool lockPassword, int maxMailboxSize, string description)
		{
			// Creates the user's files, registers the user through RegisterUser and fires the
			// user-created event. The _other name throws to the caller. A taken name, a failed
			// User.Create or any exception inside the try returns false. The event fires inside
			// the lock, and any error while firing is ignored.
			User user = null;
			string directory = GetUserDirectory(userName);

			if (userName.Trim().ToLowerInvariant() == "_other")
				throw new Exception("The username _other is reserved in ZallaLio");

			try
			{
				lock (addressesLockObj)
				{
					// If the user name already exists OR we can't make the user!
					if (AccountList.Exists(userName))
						return false;
					else if (!User.Create(directory, userName, fullName, userName + "@" + name, password, securityFlags, lockPassword, maxMailboxSize, description, out user))
						return false;

					RegisterUser(user, userName, fullName);

					try
					{
						List<EventArgument> evt = new List<EventArgument>();
						evt.Add(new EventArgumentString("username", userName));
						evt.Add(new EventArgumentString("fullname", fullName));
						evt.Add(new EventArgumentString("domain", this.name));
						evt.Add(new EventArgumentString("description", description));
						Mailman.Get().eventManager.FireEvent(20000, evt);
					}
					catch
					{
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds to the account list a user whose folder (GetUserDirectory) already holds the
		/// user's files; false when the name is taken or there is no such folder.
		/// </summary>
		public bool AttachUser(string userName)
		{
			// The check and the registration happen under addressesLockObj, so the name cannot be
			// taken between them. The user is loaded from its folder before registering, and its
			// display name is used as the full name in the GAL.
			string directory = GetUserDirectory(userName);
			lock (addressesLockObj)
			{
				if (AccountList.Exists(userName) || !System.IO.Directory.Exists(directory))
					return false;
				User user = new User(directory, userName, name);
				user.Load();
				RegisterUser(user, userName, user.contactInformation.Name.DisplayAs);
			}
			return true;
		}

		/// <summary>
		/// Takes a user whose files exist into the account list (saved), the user lists and the
		/// GAL; the caller holds addressesLockObj.
		/// </summary>
		private void RegisterUser(User user, string userName, string fullName)
		{
			// Saves the account list first, then adds the user to userList and usersDict, and only
			// then to the GAL.
			AccountList.AddUser(userName);
			AccountList.Save(AccountListXmlPath);

			userList.Add(user);
			usersDict.Add(user.GetHashKey(), user);

			// The user is added to the GAL after being registered, so GetGAL's first build
			// already includes them.
			this.GetGAL().AddUser(user.Guid, user.HiddenFromLDAP, fullName, userName + "@" + name, fullName);
		}

		/// <summary>
		/// Deletes a user from the domain.
		/// </summary>
		/// <param name="userName">User name telling what user should be deleted</param>
		public void DeleteUser(string userName)
		{
			// Removes the user from alias targets, the GAL, the ActiveSyncUserManager, the
			// collections, the saved account list and disk, drops share connectors other users
			// hold to it, and removes it from the sharing list, all under addressesLockObj. It
			// then recomputes size without the user's mailbox entry and fires the user-deleted
			// event. An unknown user name returns without doing anything.
			User user = null;
			string directory = "";
			string fullName = "";

			if (!GetUser(userName, out user)) return;

			fullName = user.contactInformation.Name.DisplayAs;

			// AliasArr loads every alias first, so the target lists are current. Only aliases that
			// actually lose a target are saved through UpdateAlias.
			lock (addressesLockObj)
			{
				// Removes the user's address from every alias target list; only a target equal to
				// the address, case ignored, is dropped.
				foreach (Alias targetAlias in AliasArr)
				{
					List<string> newEmails = new List<string>();
					bool deleted = false;
					foreach (string email in targetAlias.AliasTargetList)
					{
						if (!email.EqualsInvariant(user.UserName + "@" + name))
							newEmails.Add(email);
						else
							deleted = true;
					}

					if (deleted)
					{
						UpdateAlias(targetAlias.Name, newEmails.ToArray(), targetAlias.BypassGreylist);
					}
				}

				// Delete from the GAL
				this.GetGAL().DeleteUser(userName + "@" + name);

				// The address is built the same way for the GAL and ActiveSync calls, so both see
				// userName@domain.
				Mailman.Get().settings.ActiveSyncUserManager.DisableUser(userName + "@" + name);

				string hashKey = User.GetHashKey(userName);
				usersDict.Remove(hashKey);

				for (int i = 0; i < userList.Count; i++)
				{
					if (userName.ToUpperInvariant() == userList[i].UserName.ToUpperInvariant())
					{
						userList.RemoveAt(i);
						break;
					}
				}

				this.AccountList.RemoveUser(userName);
				this.AccountList.Save(AccountListXmlPath);

				// The user's folder is deleted recursively after the account list has been saved.
				directory = GetUserDirectory(userName);
				if (Directory.Exists(directory))
					Directory.Delete(directory, true);

				// Remove the deleted user from any other user's share connectors
				try
				{
					// UsersArr no longer holds the deleted user at this point. Owners are compared
					// with string.Compare, which is case-sensitive, so a connector whose owner
					// differs only in case is kept. Any error in this pass is swallowed.
					foreach (var delUser in this.UsersArr)
					{
						if (!delUser.IsLoaded)
							delUser.Load();

						bool save = false;

						foreach (ShareConnector conn in delUser.ShareConnectors)
						{
							if (string.Compare(conn.OwnerUsername, userName) == 0)
							{
								delUser.RemoveShareConnector(conn.Key);
								save = true;
							}
						}

						if (save)
							delUser.Save();
					}
				}
				catch { }

				// Remove the deleted user from the shared directory list (if present)
				try
				{
					this.RemoveSharingUser(user);
				}
				catch
				{
				}
			}

			// Get 'size' valued based on sum of all mailbox sizes
			long newSize = 0;
			// Entries are matched on the trimmed, lower-cased name, the form
			// UpdateMailboxManagerSize stores. size changes only when an entry was found, and then
			// equals the sum of the remaining entries: with bob 10 and ann 20, deleting bob sets
			// size to 20.
			string lowerUserName = userName.Trim().ToLowerInvariant();
			int removeMailBoxIndex = -1;

			lock (mailboxManagerInfoListLockObj)
			{
				for (int i = 0; i < mailboxManagerInfoList.Count; i++)
				{
					MailboxManagerInfo tempInfo = mailboxManagerInfoList[i];

					if (tempInfo.Name == lowerUserName)
						removeMailBoxIndex = i;
					else
						newSize += tempInfo.Size;
				}

				if (removeMailBoxIndex != -1)
				{
					mailboxManagerInfoList.RemoveAt(removeMailBoxIndex);

					// Keep up size count
					size = newSize;
				}
			}

			// Create event
			try
			{
				// Event failures are ignored, so a completed delete is not reported as failed.
				List<EventArgument> evt = new List<EventArgument>();
				evt.Add(new EventArgumentString("username", userName));
				evt.Add(new EventArgumentString("fullname", fullName));
				evt.Add(new EventArgumentString("domain", this.name));
				Mailman.Get().eventManager.FireEvent(20001, evt);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets a user from the domain with the specified name
		/// </summary>
		/// <param name="userName">User name of the user to get</param>
		/// <param name="user">Out parameter for the user object</param>
		/// <returns>True if the user is found, otherwise false</returns>
		public bool GetUser(string userName, out User user)
		{
			// Looks the user up by key and loads it on first access; the object returned is the
			// shared instance held in usersDict.
			string key = User.GetHashKey(userName);
			user = null;

			if (!usersDict.ContainsKey(key))
			{
				return false;
			}
			else
			{
				user = usersDict[key];
				if (!user.IsLoaded)
					user.Load();

				return true;
			}
		}

		/// <summary>
		/// Adds a new mailing list to this domain.
		/// </summary>
		/// <param name="list"></param>
		public bool AddList(MailingList list)
		{
			// Creates the list through MailingListManager.CreateList, records its address in the
			// account list, adds the manager to listDict and fires the list-created event, all
			// under addressesLockObj. The reserved name throws; a failed create or any exception
			// returns false.
			MailingListManager manager = null;

			if (list.ListAddress.Trim().ToLowerInvariant() == "_other")
				throw new Exception("The username _other is reserved in ZallaLio");

			try
			{
				lock (addressesLockObj)
				{
					if (!MailingListManager.CreateList(this, directory, GetListDirectory(list.ListAddress), list.ListAddress, name, list, out manager))
					{
						return false;
					}

					AccountList.AddList(list.ListAddress);
					AccountList.Save(AccountListXmlPath);

					listDict.Add(manager.GetHashKey(), manager);

					try
					{
						List<EventArgument> evt = new List<EventArgument>();
						evt.Add(new EventArgumentString("domain", name));
						evt.Add(new EventArgumentString("listname", list.ListAddress));
						Mailman.Get().eventManager.FireEvent(20002, evt);
					}
					catch
					{
					}
				}
			}
			catch
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Deletes a mailing list from the domain.
		/// </summary>
		/// <param name="name"></param>
		public void DeleteList(string name)
		{
			// For a name not in listDict, it still deletes any repository row and folder by that
			// name, so data left without a manager is removed. For a known list, the entry leaves
			// listDict and the account list, the manager removes its stored data, and the folder
			// is deleted. The event fires only in that second case.
			MailingListManager list = null;
			string directory = "";

			if (!GetList(name, out list))
			{
				var listRepo = new EvbeDex.ZallaLio.MailStore.MailingLists.Data.MailingListRepository(Path);
				listRepo.DeleteListByName(name);

				// Mailing list doesn't seem to exist, but it's worth it to double-check the directory for removal
				directory = GetListDirectory(name);
				if (Directory.Exists(directory))
					Directory.Delete(directory, true);

				return;
			}

			lock (addressesLockObj)
			{
				listDict.Remove(MailingListManager.GetHashKey(name));
				this.AccountList.RemoveList(name);
				this.AccountList.Save(AccountListXmlPath);
				list.DeleteMailingListByName(name);

				directory = GetListDirectory(name);

				if (Directory.Exists(directory))
					Directory.Delete(directory, true);
			}

			try
			{
				List<EventArgument> evt = new List<EventArgument>();
				evt.Add(new EventArgumentString("domain", this.name));
				evt.Add(new EventArgumentString("listname", name));
				Mailman.Get().eventManager.FireEvent(20004, evt);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Gets a mailing list from the domain with the specified name
		/// </summary>
		/// <param name="listName">Mailing list name of the list to get</param>
		/// <param name="list">Out parameter for the mailing list object</param>
		/// <returns>True if the mailing list is found, otherwise false</returns>
		public bool GetList(string listName, out MailingListManager list)
		{
			// Unlike GetUser and GetAlias, there is no load step; the manager is returned as held.
			string key = MailingListManager.GetHashKey(listName);
			list = null;

			if (!listDict.ContainsKey(key))
			{
				return false;
			}
			else
			{
				list = listDict[key];
				return true;
			}
		}

		/// <summary>
		/// Returns a list of mailing lists that match the given search string.
		/// </summary>
		public List<MailingListManager> ListMailingLists(string searchStr)
		{
			// Same pattern as ListUsers: account list search results filtered to names that have a
			// manager in listDict.
			List<MailingListManager> siteMailingLists = new List<MailingListManager>();
			string key;

			lock (addressesLockObj)
			{
				foreach (string listAddress in AccountList.SearchLists(searchStr))
				{
					key = MailingListManager.GetHashKey(listAddress);

					if (listDict.ContainsKey(key))
						siteMailingLists.Add(listDict[key]);
				}
			}

			return siteMailingLists;
		}


		/// <summary>
		/// Updates a mailing list.
		/// </summary>
		/// <param name="list"></param>
		public void UpdateList(MailingList list, string oldName)
		{
			// Finds the manager under the new address, or else under the old one, updates it, then
			// re-keys listDict by removing the old key and storing the manager under the new one.
			// Renaming sales to team leaves only the team key. It returns quietly when neither is
			// found, and the account list is not changed here.
			string hashKey = MailingListManager.GetHashKey(list.ListAddress);
			MailingListManager manager = null;
			string oldHash = MailingListManager.GetHashKey(oldName);

			if (!GetList(list.ListAddress, out manager) && !GetList(oldHash, out manager))
			{
				return;
			}

			manager.UpdateList(list);

			lock (addressesLockObj)
			{
				if (listDict.ContainsKey(oldHash)) listDict.Remove(oldHash);

				listDict[hashKey] = manager;
			}
		}

		/// <summary>
		/// Returns the user's mailbox storage directory.
		/// </summary>
		/// <param name="userName">The user's personal account name (WITHOUT the "@domain.com").</param>
		/// <returns>The mailbox storage of the userName.  WITHOUT a trailing slash.</returns>
		public string GetUserDirectory(string userName)
		{
			// Builds <domain folder>/Users/<userName> and appends the platform separator, so the
			// result ends with one: for domain folder D and user bob it is D/Users/bob/.
			return System.IO.Path.Combine(System.IO.Path.Combine(directory, "Users"), userName) + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Returns the user's file storage directory.  File storage is an initiative that still needs to happen.
		/// </summary>
		/// <param name="userName"></param>
		/// <returns>The file storage directory of the userName.  WITHOUT a trailing slash.</returns>
		public string GetUserFileStorageDirectory(string userName)
		{
			// Same layout as GetUserDirectory, under UserFiles, ending with a separator.
			return System.IO.Path.Combine(System.IO.Path.Combine(directory, "UserFiles"), userName) + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Returns the alias name's mailbox storage directory.
		/// </summary>
		/// <param name="aliasName">The alias name (WITHOUT the "@domain.com").</param>
		/// <returns>The mailbox storage of the userName.  WITHOUT a trailing slash.</returns>
		public string GetAliasDirectory(string aliasName)
		{
			// Alias folders sit under Alias, and the path ends with a separator.
			return System.IO.Path.Combine(System.IO.Path.Combine(directory, "Alias"), aliasName) + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Returns the mailing list name's mailbox storage directory.
		/// </summary>
		/// <param name="listName">The listname (WITHOUT the "@domain.com").</param>
		/// <returns>The mailbox storage of the list.  WITHOUT a trailing slash.</returns>
		public string GetListDirectory(string listName)
		{
			// List folders sit under Lists, and the path ends with a separator; DeleteList removes
			// this folder.
			return System.IO.Path.Combine(System.IO.Path.Combine(directory, "Lists"), listName) + System.IO.Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Returns whether or not the given userName exists in this domain.
		/// </summary>
		private bool UserExists(string userName)
		{
			// Hash-key lookup only; the user is not loaded.
			return usersDict.ContainsKey(User.GetHashKey(userName));
		}

		/// <summary>
		/// Gets the hash key for the given domain name
		/// </summary>
		/// <param name="domainName">Domain name to get hash key for</param>
		/// <returns>Domain hash key</returns>
		public static string GetHashKey(string domainName)
		{
			return domainName.ToUpperInvariant();
		}

		/// <summary>
		/// Save the passed in settings for a new domain to the domainConfig.xml file.
		/// </summary>
		public static bool Create(string name, string directory, out Domain newDomain)
		{
			// Makes the directory if needed and builds the Domain through the constructor with an
			// empty account list, then sets starting limits of 100 mailbox size, 10 message size,
			// 100 recipients, 100 aliases and 500 users. A new folder has no domainConfig.xml, so
			// Load_DomainConfig did not run; the mailing list upgrader therefore runs here before
			// the first SaveSettings writes the file. Any exception returns false.
			newDomain = null;
			try
			{
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				AccountList accountList = new AccountList();
				newDomain = new Domain(name, directory, accountList);

				newDomain.settings.maxMailboxSize = 100;
				newDomain.settings.maxMessageSize = 10;
				newDomain.settings.maxRecipients = 100;
				newDomain.settings.maxAliases = 100;
				newDomain.settings.maxUsers = 500;

				MailingListDatabaseUpgrader dbUpdater = new MailingListDatabaseUpgrader(
					newDomain.directory, newDomain);

				if (!dbUpdater.DoesDBExistAndHaveTables() || newDomain.settings.mailingListDbVersion < dbUpdater.GetCurrentVersion())
				{
					long newVal = dbUpdater.CreateOrUpdateDatabaseIfNecessary();
					newDomain.settings.mailingListDbVersion = newVal;
				}

				newDomain.SaveSettings();
			}
			catch
			{
				return false;
			}

			return true;
		}

		public void InvalidateGAL()
		{
			// Acts only when no cache object is held yet: it creates one for the domain path,
			// deletes its stored data and keeps the object in _galcache. When a cache is already
			// held, the call does nothing.
			if (_galcache == null)
			{
				_galcache = new GALCache(this.Path);
				_galcache.Delete();
			}

		}

		/// <summary>
		/// Built lazily by GetGAL and then kept. RegisterUser and DeleteUser reach it through
		/// GetGAL.
		/// </summary>
		private GALCache _galcache;

		/// <summary>
		/// Gets the global address list cache, building or synchronizing it with the user list
		/// </summary>
		/// <returns></returns>
		public GALCache GetGAL()
		{
			// The first call builds the cache. When no stored GAL exists, every user is loaded
			// through UsersArr and added, missing emails and display names are filled in on each
			// user's contact information, and the result is saved. When a stored GAL exists, it is
			// reconciled with usersDict in memory only, with no Save call. Later calls return the
			// held object.
			if (_galcache == null)
			{
				_galcache = new GALCache(this.Path);

				// If the GAL does not exist...
				if (_galcache.doesntExist)
				{
					foreach (User user in this.UsersArr)
					{

						// Fills missing contact data in place: a blank email becomes
						// userName@domain, and a blank display name becomes that email. The User
						// objects are changed but not saved here.
						if (user.ContactInformation.EmailAddress == null || user.ContactInformation.EmailAddress.Trim().Length == 0)
							user.ContactInformation.EmailAddress = user.UserName + "@" + this.name;

						if (user.ContactInformation.Name.DisplayAs == null || user.ContactInformation.Name.DisplayAs.Trim().Length == 0)
							user.ContactInformation.Name.DisplayAs = user.ContactInformation.EmailAddress;

						GALUser u = new GALUser();
						u.FullName = user.contactInformation.Name.FullName;
						u.email = user.UserName + "@" + this.name;
						u.HideFromLdap = user.contactInformation.HideFromLdap;
						u.DisplayAs = user.contactInformation.Name.DisplayAs;
						u.guid = user.Guid;

						_galcache.UserList.Add(u);
					}

					_galcache.Save();
					_galcache.doesntExist = false;
				}
				// It exists we need to check it against the user list
				else
				{
					lock (addressesLockObj)
					{
						// g is the working copy of the cache list and u the copy of usersDict, so
						// entries can be removed while the originals are enumerated.
						List<GALUser> g = new List<GALUser>(_galcache.UserList);

						// Duplicate the dictionary because we actively remove items while processing
						var u = new Dictionary<string, User>(this.usersDict);

						// We need to do two things here.  We need to find out which of our users don't exist in the cache
						// and therefore are new and add them.  We also need to find out which users in our cache don't
						// exist in the user list and therefore need to be removed.

						// First, let's remove the existing users
						foreach (GALUser existing in _galcache.UserList)
						{
							try
							{
								// Each cached entry's key is the part before @, upper-cased. A
								// match removes the user from u, marking it as present; no match
								// drops the entry from g. With cache entries a@ and b@ and users a
								// and c, b is dropped and c is left in u to be added. An entry
								// that throws, such as one with no email, stays as it is.
								string username = existing.email.Split('@')[0].ToUpperInvariant();

								if (u.ContainsKey(username))
									u.Remove(username);
								else
									g.Remove(existing);
							}
							catch { }
						}

						// Replace the in-memory cache with a cleaned up version
						_galcache.UserList = g;

						// Users left in u are not in the cache; each is loaded and added with the
						// same fields a fresh build uses.
						foreach (string key in u.Keys)
						{
							User user = u[key];
							user.Load();
							GALUser newUser = new GALUser();

							newUser.email = user.UserName + "@" + name;
							newUser.FullName = user.contactInformation.Name.FullName;
							newUser.HideFromLdap = user.contactInformation.HideFromLdap;
							newUser.DisplayAs = user.contactInformation.Name.DisplayAs;
							newUser.guid = user.Guid;

							_galcache.UserList.Add(newUser);
						}
					}
				}
			}

			return _galcache;
		}

		/// <summary>
		/// Mappings loaded so far. Lookups compare Guids after passing both sides through
		/// StsMapping.CleanGuid.
		/// </summary>
		private List<StsMapping> stsMapList = new List<StsMapping>();
		private object _stsMapLockObj = new object();

		public bool TryGetStsMap(string listGuid, out StsMapping map)
		{
			// Returns the first cached mapping whose cleaned Guid matches. Otherwise it asks
			// LoadStsMap, which returns a new mapping even when no file exists, so a miss still
			// caches a mapping, empty in that case, and returns true. LoadStsMap and UpdateStsMap
			// take the same lock again, which a Monitor lock allows on the same thread.
			map = null;
			lock (_stsMapLockObj)
			{
				if (stsMapList.Count > 0)
				{
					string listGuidLow = StsMapping.CleanGuid(listGuid);
					var mapArray = stsMapList.Where(c => StsMapping.CleanGuid(c.ListGuid) == listGuidLow).ToArray();
					if (mapArray.Length > 0)
					{
						map = mapArray[0];
						return true;
					}
				}

				map = LoadStsMap(listGuid);
				if (map != null)
					stsMapList.Add(map);
				return map != null;
			}
		}

		private StsMapping LoadStsMap(string listGuid)
		{
			// Builds a mapping for the Guid and fills it from its file in the domain folder when
			// that file exists.
			StsMapping map = new StsMapping(listGuid);
			lock (_stsMapLockObj)
			{
				string filepath = System.IO.Path.Combine(Path, StsMapping.GetXmlFileName(listGuid));
				if (File.Exists(filepath))
					map.LoadFromXml(filepath);
			}
			return map;
		}

		public void UpdateStsMap(string listGuid, StsLink[] LinksToUpdate, StsLink[] deletedLinks)
		{
			// Gets or loads the mapping, applies the updated and deleted links and saves it to the
			// domain folder, all under the map lock.
			lock (_stsMapLockObj)
			{
				StsMapping map = null;
				if (!TryGetStsMap(listGuid, out map))
					return;

				map.Update(LinksToUpdate, deletedLinks);
				map.SaveToXml(this.Path);
			}
		}

		public void DeleteStsMap(string listGuid)
		{
			lock (_stsMapLockObj)
			{
				// Drops matching mappings from the cache and deletes every file in the domain
				// folder whose name fits StsMap*<cleaned guid>*; a file that cannot be deleted is
				// skipped.
				string listGuidLow = StsMapping.CleanGuid(listGuid);
				stsMapList = stsMapList.Where(m => StsMapping.CleanGuid(m.ListGuid) != listGuidLow).ToList();
				var mapPaths = Directory.GetFiles(Path, string.Format("StsMap*{0}*", listGuidLow));
				foreach (var path in mapPaths)
				{
					try
					{
						File.Delete(path);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Users with shared items. It stays null until LoadSharingConfig runs; the public members
		/// load it on first use and change it under lockUsernamesWithShares.
		/// </summary>
		private ArrayList m_UsersWithShares = null;

		/// <summary>
		/// Users of this domain that have shared items
		/// </summary>
		public User[] SharingUsers
		{
			get
			{
				// Loads from domainSharing.xml on first read, then returns an array copy taken
				// under the lock.
				if (m_UsersWithShares == null)
					LoadSharingConfig();

				User[] users;
				lock (lockUsernamesWithShares)
				{
					users = m_UsersWithShares.ToArray(typeof(User)) as User[];
				}

				return users;
			}
		}

		/// <summary>
		/// Adds a user to the list of users with shares
		/// </summary>
		/// <param name="user"></param>
		public void AddSharingUser(User user)
		{
			// Removing first keeps a user from being listed twice. The change is in memory only;
			// SaveSharingConfig writes it.
			if (m_UsersWithShares == null)
				LoadSharingConfig();

			RemoveSharingUser(user);

			lock (lockUsernamesWithShares)
			{
				m_UsersWithShares.Add(user);
			}
		}

		/// <summary>
		/// Removes a user from the list of users with shares
		/// </summary>
		/// <param name="user"></param>
		public void RemoveSharingUser(User user)
		{
			// ArrayList.Contains and Remove match the user through Equals; a user not in the list
			// is ignored.
			if (m_UsersWithShares == null)
				LoadSharingConfig();

			lock (lockUsernamesWithShares)
			{
				if (m_UsersWithShares.Contains(user))
					m_UsersWithShares.Remove(user);
			}
		}

		/// <summary>
		/// Saves the list of users with shares to domainSharing.xml
		/// </summary>
		public void SaveSharingConfig()
		{
			// Writes each sharing user's lower-cased name to a temp file and commits it with a
			// backup path, as SaveSettings does. The list must already be loaded.
			// LoadSharingConfig reads the names back and matches them to users.
			string filePath = System.IO.Path.Combine(directory, "domainSharing.xml");
			string filePathTemp = System.IO.Path.Combine(directory, "domainSharing_temp.xml");
			string filePathBak = System.IO.Path.Combine(directory, "domainSharing_bak.xml");
			XmlTextWriter writer = null;

			try
			{
				lock (lockDomainSharingXml)
				{
					writer = new XmlTextWriter(filePathTemp, Encoding.UTF8);

					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("DomainSharing");

					foreach (User user in m_UsersWithShares)
						writer.WriteElementString("UserWithShare", user.UserName.ToLowerInvariant());

					writer.WriteEndElement();

					writer.WriteEndDocument();
					writer.Flush();
					writer.Close();
					writer = null;
					DataManager.CommitTempFile(filePathTemp, filePathBak, filePath);
				}
			}
			finally
			{
				if (writer != null) writer.Close();
			}
		}

		/// <summary>
		/// Serializes reading and writing domainSharing.xml.
		/// </summary>
		private object lockDomainSharingXml = new Object();
		/// <summary>
		/// Loads the list of users with shares from domainSharing.xml
		/// </summary>
		public void LoadSharingConfig()
		{
			// Reads each UserWithShare text, looks the name up in usersDict and keeps only
			// registered users, then replaces the whole list under lockUsernamesWithShares. A
			// missing file gives an empty list. The element variable is cleared after each name,
			// so stray text is not taken as a user.
			XmlTextReader reader = null;
			ArrayList newUsers = new ArrayList();

			try
			{
				lock (lockDomainSharingXml)
				{
					reader = new XmlTextReader(System.IO.Path.Combine(directory, "domainSharing.xml"));
					reader.XmlResolver = null;
					string element = null;

					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLowerInvariant() == "userwithshare")
						{
							element = reader.Name.ToLowerInvariant();
						}
						else if (reader.NodeType == XmlNodeType.Text && element == "userwithshare")
						{
							User user = null;
							usersDict.TryGetValue(User.GetHashKey(reader.Value), out user);
							if (user != null)
								newUsers.Add(user);

							element = null;
						}
					}
				}
			}
			catch (FileNotFoundException)
			{
			}
			finally
			{
				if (reader != null) reader.Close();
			}

			lock (lockUsernamesWithShares)
			{
				m_UsersWithShares = new ArrayList(newUsers);
			}
		}

		/// <summary>
		/// Guards m_UsersWithShares.
		/// </summary>
		private object lockUsernamesWithShares = new object();
	}
}
