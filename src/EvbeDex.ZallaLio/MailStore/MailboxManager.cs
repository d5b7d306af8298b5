using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using System.Threading;
using EvbeDex.Common;
using EvbeDex.ActiveSync;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Manages the Mailboxes of a single user
	/// </summary>
	[Serializable]
	public class MailboxManager
	{
		private const long LONG_KEY = 1144920696791929707L;

		private string address = "";
		private string name = "";
		private string password = "";
		private string path = ""; // root folder for MailboxManager
		private string configFilePath = "";
		private ArrayList subscribedList = new ArrayList();
		
		// use an array list to preserve order and have indexed gets
		private ArrayList connectedSessionList = new ArrayList();
		
		// array of submailbox names -- not the same as mailboxArr list -- list of ALL possible submailboxes by name vs. those currently existing on disk
		private List<MailboxInfo> subMailboxPaths = new List<MailboxInfo>();

		// mailbox hash for quick random access of mailboxes that are already loaded by name
		private Dictionary<string, Mailbox> mailboxHash = new Dictionary<string, Mailbox>();

		// contains references to instanced mailboxes
		private List<Mailbox> mailboxArr = new List<Mailbox>();

		/// <summary>
		/// Date/Time the manager was last accessed
		/// </summary>
		public DateTime LastAccessDate
		{
			get{return this.lastAccessDate;}
		}
		private DateTime lastAccessDate = System.DateTime.Now;

		/// <summary>
		/// Creation date of mailbox manager file
		/// </summary>
		public DateTime CreationDate
		{
			get { return creationDate; }
		}
		private DateTime creationDate = System.DateTime.Now;

		private object serialLockObj = new object();
		public object lockObj = new object();

		/// <summary>
		/// Constructor
		/// </summary>
		public MailboxManager(string logicalAddress, string path)
		{
			address = logicalAddress.Trim().ToLowerInvariant();
			name = Parser.StripUserName(address);
			this.path = path;
            if (Directory.Exists(path) == false)
            {
                Directory.CreateDirectory(path);
            }
			Deserialize();
		}

		/// <summary>
		/// Static method to deserialize a new root.cfg file
		/// </summary>
		/// <param name="path">Path to the mailbox manager directory</param>
		/// <param name="subMailboxPaths">Output - list of available mailboxes</param>
		/// <param name="subscribedMailboxes">Output - List of subscribed mailboxes</param>
		public static void Deserialize(string path, out MailboxInfo[] subMailboxPaths, out string[] subscribedMailboxes)
		{
			string configFilePath = System.IO.Path.Combine(path, "root.cfg");
			
			ArrayList availableList = new ArrayList(); //Empty to contain the list to be returned
			ArrayList availableSubscribedList = new ArrayList();

			using (BinaryReader br = new BinaryReader(new FileStream(configFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
			{
				//Read info
				br.ReadInt64();

				//Read mailboxes
				int elements = br.ReadInt32();
				for (int i = 0; i < elements; i++)
				{
					MailboxInfo mailboxInfo = new MailboxInfo("", 0);
					mailboxInfo.name = br.ReadString();
					mailboxInfo.size = br.ReadInt64();
					availableList.Add(mailboxInfo);
				}

				//Read subscribed
				elements = br.ReadInt32();
				for (int i = 0; i < elements; i++)
					availableSubscribedList.Add(br.ReadString());
			}

			subMailboxPaths = (MailboxInfo[])availableList.ToArray(typeof(MailboxInfo));
			subscribedMailboxes = (string[])availableSubscribedList.ToArray(typeof(string));
		}

		/// <summary>
		/// Writes the given data to the specified mailbox manager path as a new root.cfg file
		/// </summary>
		/// <param name="path">Path to the mailbox manager folder</param>
		/// <param name="subMailboxPaths">MailboxInfo[] of available mailboxes</param>
		/// <param name="subscribedList">string[] of subscribed folders</param>
		public static void Serialize(string path, MailboxInfo[] subMailboxPaths, string[] subscribedList)
		{
			string configFilePath = System.IO.Path.Combine(path, "root.cfg");

			Stream stream = null;
			BinaryWriter writer = null;

			try
			{
				try { File.Delete(configFilePath); } catch { }
				stream = new BufferedStream(new FileStream(configFilePath, FileMode.Create, FileAccess.Write, FileShare.None));
				writer = new BinaryWriter(stream, Encoding.UTF8);

				writer.Write(LONG_KEY);

				//serialize subMailboxPaths
				writer.Write(subMailboxPaths.Length);
				for (int i = 0; i < subMailboxPaths.Length; i++)
				{
					writer.Write(subMailboxPaths[i].name.Replace("/", @"\"));
					writer.Write(subMailboxPaths[i].size);
				}

				//serialize subscribedList
				writer.Write(subscribedList.Length);
				for (int i = 0; i < subscribedList.Length; i++)
				{
					writer.Write(subscribedList[i].Replace("/", @"\"));
				}
			}
			catch { }
			finally
			{
				if (writer != null)
					writer.Close();
				if (stream != null)
					stream.Close();
			}
		}

		/// <summary>
		/// Serializes data about the mailboxes
		/// </summary>
		private void Serialize()
		{
			lastAccessDate = System.DateTime.Now;

			//serialize on a file, but make sure it was a good object type
			try
			{
				lock (serialLockObj)
				{
					using (BinaryWriter fw = new BinaryWriter(new BufferedStream(
							new FileStream(ConfigFilePath, FileMode.Create, FileAccess.Write, FileShare.None)), Encoding.UTF8))
					{
						fw.Write(LONG_KEY);

						//serialize subMailboxPaths
						lock (subMailboxPaths)
						{
							fw.Write(subMailboxPaths.Count);
							for (int i = 0; i < subMailboxPaths.Count; i++)
							{
								fw.Write(subMailboxPaths[i].name);
								fw.Write(subMailboxPaths[i].size);
							}
						}
						//serialize subscribedList
						fw.Write(subscribedList.Count);
						for (int i = 0; i < subscribedList.Count; i++)
							fw.Write((String)subscribedList[i]);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Unserializes previously serialized data about the mailboxes
		/// </summary>
		private void Deserialize()
		{
			lastAccessDate = System.DateTime.Now;

			int elements = 0;
			string tempString;
			string storedName;

			Hashtable dupTable = new Hashtable();

			// Check the version of the file
			long versionKey = LONG_KEY;
			long storedKey = 0;
			bool inboxFound = false;

			//first try the new version
			try
			{
				lock (serialLockObj)
				{
					using (BinaryReader fr = new BinaryReader(new BufferedStream(
							new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read))))
					{
						//unserialize subMailboxPaths
						storedKey = fr.ReadInt64();
						if (storedKey != versionKey)
						{
							Deserialize_old();
							return;
						}
						elements = fr.ReadInt32();
						for (int i = 0; i < elements; i++)
						{
							MailboxInfo mailboxInfo = new MailboxInfo("", 0);
							mailboxInfo.name = fr.ReadString().Replace("/", @"\");
							mailboxInfo.size = fr.ReadInt64();
							tempString = mailboxInfo.name.Trim().ToLowerInvariant();
							if (dupTable.Contains(tempString) == false)
							{
								dupTable.Add(tempString, "");
								subMailboxPaths.Add(mailboxInfo);
								if (mailboxInfo.name.Trim().ToLowerInvariant() == "inbox") 
									inboxFound = true;
							}
						}

						// Make sure the inbox folder is in place
						// this needs to be here for mailboxes with a corrupted serialized file
						if (!inboxFound)
							subMailboxPaths.Add(new MailboxInfo("inbox", 0));
						dupTable.Clear();

						//unserialize subscribedList
						elements = fr.ReadInt32();
						for (int i = 0; i < elements; i++)
						{
							storedName = fr.ReadString().Replace("/", @"\");
							tempString = storedName.Trim().ToLowerInvariant();
							if (dupTable.Contains(tempString) == false)
							{
								dupTable.Add(tempString, "");
								subscribedList.Add(storedName);
							}

						}
					}
				}
			}
			catch (System.Exception)
			{
				Rebuild();
			}
		}

		/// <summary>
		/// Unserializes previously serialized data about the mailboxes from the old format
		/// </summary>
		private void Deserialize_old()
		{
			IFormatter formatter = new BinaryFormatter();
			formatter.Binder = new OldConfigBinder();
			int elements = 0;
			try
			{
				using (Stream stream = new BufferedStream(
						 new FileStream(ConfigFilePath, FileMode.Open, FileAccess.Read)))
				{
					//unserialize subMailboxPaths
					elements = (int)formatter.Deserialize(stream);
					for (int i = 0; i < elements; i++)
						subMailboxPaths.Add((MailboxInfo)formatter.Deserialize(stream));

					//unserialize subscribedList
					elements = (int)formatter.Deserialize(stream);
					for (int i = 0; i < elements; i++)
						subscribedList.Add((String)formatter.Deserialize(stream));
				}
			}
			catch (Exception)
			{
				Rebuild();
			}
		}

		/// <summary>
		/// Restricts the old configuration format to the types it is known to contain
		/// </summary>
		private sealed class OldConfigBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(MailboxInfo).FullName)
					return typeof(MailboxInfo);
				if (typeName == typeof(int).FullName || typeName == typeof(long).FullName || typeName == typeof(string).FullName)
					return Type.GetType(typeName);
				throw new SerializationException("Unexpected type in mailbox configuration: " + typeName);
			}
		}

		public override string ToString()
		{
			return address;
		}

		public string GetHashKey()
		{
			return address.Trim().ToUpperInvariant();
		}

		#region Properties
		/// <summary>
		/// Whether any non-expired sessions are connected to the mailbox manager
		/// </summary>
		public bool IsAccessed
		{
			get
			{
				bool pinged = false;
				ConnectedSession connSess;
				int count = 0;

				// check for expired session
				// prompt if needed to check if still there
				lock (connectedSessionList.SyncRoot)
				{
					for (int i = connectedSessionList.Count - 1; i >= 0; i--)
					{
						connSess = (ConnectedSession)connectedSessionList[i];
						if (connSess.IsExpired)
						{
							connectedSessionList.RemoveAt(i);
						}
					}
					count = connectedSessionList.Count;

					foreach (ConnectedSession sess in connectedSessionList)
					{
						if (System.DateTime.Now > sess.LastCheckIn + (new TimeSpan(0, 5, 0)))
						{
							sess.Pinged();
							pinged = true;
						}
					}
				}

				// we won't do this within lock, make sure 
				// no other modifications could be made out of lock
				if (pinged && dx != null)
					dx(this, new SessionPingEventArgs());
					
				return (count > 0);
			}
		}

		public event SessionPingDelegate sessionPingEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)] add { dx += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove { dx -= value; }
		}
		private SessionPingDelegate dx;

		public long Size
		{
			get
			{
				UpdateSize();
				return size;
			}
		}

		private void UpdateSize()
		{
			long tsize = 0;
			lock (subMailboxPaths)
			{
				foreach (MailboxInfo temp in subMailboxPaths)
					tsize += temp.size;
			}
			this.size = tsize;
		}

		private long size;

		public MailboxManagerSizeUpdateDelegate sizeUpdateEvent = null;

		/// <summary>
		/// The password used to gain access to this mail
		/// </summary>
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		public string Address
		{
			get { return address; }
			set { address = value; }
		}

		/// <summary>
		/// Inbox
		/// </summary>
		public Mailbox Inbox
		{
			get
			{
				if (inbox == null)
				{
					inbox = GetMailbox("Inbox");
					if (inbox == null)
					{
						CreateMailbox("Inbox");
					}
					inbox = GetMailbox("Inbox");
				}
				return inbox;
			}
		}

		private Mailbox inbox;

		/// <summary>
		/// Path to the physical email root directory for this mailbox
		/// </summary>
		public string Path
		{
			get { return path; }
			set { this.path = value; }
		}

		/// <summary>
		/// Copy of subcribedList
		/// </summary>
		public ArrayList SubscribedList
		{
			get
			{
				return (ArrayList) subscribedList.Clone();
			}
		}

		/// <summary>
		/// Returns an array of all of the available mailboxes
		/// </summary>
		public List<MailboxInfo> MailboxNames
		{
			get
			{
				return new List<MailboxInfo>(subMailboxPaths);
			}
		}		
		#endregion

		/// <summary>
		/// Path to the configuration file.
		/// </summary>
		private string ConfigFilePath
		{
			get
			{
				if (configFilePath.Length == 0)
				{
					configFilePath = System.IO.Path.Combine(path, "root.cfg");
				}
				return configFilePath;
			}
		}

		#region Lock Control Methods
		/// <summary>
		/// Updates the size of a single mailbox
		/// </summary>
		/// <param name="folderName"></param>
		/// <param name="size"></param>
		private void UpdateMailboxSize(string folderName, long size)
		{
			folderName = folderName.Trim().ToLowerInvariant();
			lock (subMailboxPaths)
			{
				foreach (MailboxInfo temp in subMailboxPaths)
				{
					if (temp.name.ToLowerInvariant() == folderName)
					{
						temp.size = size;
						break;
					}
				}
			}
			Save();
			if (sizeUpdateEvent != null)
			{
				sizeUpdateEvent(name, Size);
			}
		}

		/// <summary>
		/// Request permission to connect a POP session to the mailbox manager
		/// </summary>
		/// <param name="sessionID"></param>
		/// <param name="exclusiveAccess"></param>
		/// <returns></returns>
		public MailboxAccessReplyType RequestAccess(string sessionID, bool exclusiveAccess)
		{
			lastAccessDate = System.DateTime.Now;
			bool insert = true;
			
			lock (connectedSessionList.SyncRoot)
			{
				foreach (ConnectedSession connSess in connectedSessionList)
				{
					if (connSess.SessionID == sessionID)
					{
						insert = false;
						break;
					}
				}
			
				// we need a new session, register the new session
				if (insert)
				{
					connectedSessionList.Add(new ConnectedSession(sessionID));
				}
			}
	
			return MailboxAccessReplyType.OK;
		}

		/// <summary>
		/// Release permission for a POP session to use the mailbox manager
		/// </summary>
		/// <param name="sessionID"></param>
		public void ReleaseAccess(string sessionID)
		{
			lastAccessDate = System.DateTime.Now;
			lock (connectedSessionList.SyncRoot)
			{
				for (int i = 0; i < connectedSessionList.Count; i++)
				{
					if (sessionID == ((ConnectedSession)connectedSessionList[i]).SessionID)
					{
						connectedSessionList.RemoveAt(i);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Prompt all active connections to check in and watch for when to disconnect
		/// </summary>
		public void PingSessions()
		{
			lastAccessDate = System.DateTime.Now;
			if (dx != null)
				dx(this, new SessionPingEventArgs());
		}
		
		public void SessionCheckIn(string sessionID)
		{
			lastAccessDate = System.DateTime.Now;
			lock (connectedSessionList.SyncRoot)
			{
				foreach (ConnectedSession connSess in connectedSessionList)
				{
					if (sessionID == connSess.SessionID)
					{
						connSess.CheckIn();
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Used to hold onto data about the current sessions
		/// Class itself is entirely thread safe
		/// </summary>
		private class ConnectedSession
		{
			private DateTime sessionStart;
			private DateTime lastPingTime;
			private DateTime lastCheckIn;
			
			private string sessionID = "";
			private bool pingSuccess = true;
			private int pingTimeOut = 5;
			
			public DateTime LastCheckIn
			{
				get { return lastCheckIn; }
			}
			
			public string SessionID
			{
				get { return sessionID; }
			}
			
			public bool IsExpired
			{
				get
				{
					if (!pingSuccess && System.DateTime.Now > (lastPingTime + new TimeSpan(0, pingTimeOut, 0)))
						return true;
					else
						return false;
				}
			}
		
			public void Pinged()
			{
				lastPingTime = System.DateTime.Now;
				pingSuccess = false;
			}
			
			public void CheckIn()
			{
				pingSuccess = true;
				lastCheckIn = System.DateTime.Now;
			}
			
			public ConnectedSession(string sessionID)
			{
				this.sessionID = sessionID;
				sessionStart = System.DateTime.Now;
				lastPingTime = System.DateTime.Now;
				lastCheckIn = System.DateTime.Now;
				pingSuccess = true;
				pingTimeOut = 5;
			}

			public ConnectedSession(string sessionID, int pingTimeOut)
			{
				this.sessionID = sessionID;
				sessionStart = System.DateTime.Now;
				lastPingTime = System.DateTime.Now;
				lastCheckIn = System.DateTime.Now;
				pingSuccess = true;
				this.pingTimeOut = pingTimeOut;
			}
		}//end private class ConnectedSession
		#endregion

		/// <summary>
		/// Reconstructs the indexing
		/// </summary>
		public void Rebuild()
		{
			lastAccessDate = System.DateTime.Now;
			ArrayList dirList = new ArrayList();
			string tempStr;
			string fullPath = System.IO.Path.Combine(path, "Inbox");
			subMailboxPaths.Clear();

			lock (mailboxArr)
			{
				mailboxArr.Clear();
				mailboxHash.Clear();
			}

			size = 0;

			if (Directory.Exists(fullPath) == false)
				Directory.CreateDirectory(fullPath);

			//start with the root dir and go through each folder recursively adding it the arraylist of paths
			FillDirectoryList(dirList, path);

			//run through the found paths to link one to another via constructors
			Mailbox tempMailbox;
			foreach (string tempPath in dirList)
			{
				tempStr = tempPath.Substring(path.Length, tempPath.Length - path.Length).Replace(System.IO.Path.DirectorySeparatorChar, '\\');

				if(tempStr.StartsWith(@"\"))
					tempStr = tempStr.Substring(1);

				tempMailbox = new Mailbox(tempPath, tempStr);
				tempMailbox.Rebuild();
				subMailboxPaths.Add(new MailboxInfo(tempStr, tempMailbox.Size));
			}

			Save();
		}
		private void FillDirectoryList(ArrayList directoryList, string rootDirectory)
		{
			// Add the current directory and then it's children
			foreach (string subDir in Directory.GetDirectories(rootDirectory))
			{
				directoryList.Add(subDir);
				FillDirectoryList(directoryList, subDir);
			}
		}

		/// <summary>
		/// Attaches to an existing mailbox database
		/// </summary>
		/// <param name="subFolderName"></param>
		/// <returns></returns>
		public Mailbox GetMailbox(string subFolderName)
		{
			lock (lockObj)
			{
				lastAccessDate = System.DateTime.Now;
				bool foundMailbox = false;
				Mailbox tempMailbox = null;
				string mailboxHashKey;
				string normalizedMailboxName;

				// make sure path exists
				normalizedMailboxName = subFolderName.ToUpperInvariant().Replace("/", @"\"); // either mailbox name or subfolder path
				foreach (MailboxInfo temp in subMailboxPaths)
				{
					if (normalizedMailboxName == temp.name.ToUpperInvariant())
					{
						foundMailbox = true;
						subFolderName = temp.name; // the folder on disk has the stored name's case
						break;
					}
				}

				if (!foundMailbox)
					return null;

				// pull mailbox from hash, or by getting material from disk
				mailboxHashKey = GetMailboxHashKey(normalizedMailboxName);
				if (mailboxHash.ContainsKey(mailboxHashKey))
				{
					tempMailbox = mailboxHash[mailboxHashKey];
				}
				else
				{
					tempMailbox = new Mailbox(System.IO.Path.Combine(path, string.Format("{0}{1}", subFolderName.Replace('\\', System.IO.Path.DirectorySeparatorChar), System.IO.Path.DirectorySeparatorChar)), subFolderName);
					tempMailbox.sizeUpdateEvent += new MailboxSizeUpdateDelegate(UpdateMailboxSize);
					UpdateMailboxSize(normalizedMailboxName, tempMailbox.Size);

					// add new mailbox to list and hash
					lock (mailboxArr)
					{
						mailboxArr.Add(tempMailbox);
						mailboxHash[mailboxHashKey] = tempMailbox;
					}
				}
				return tempMailbox;
			}
		}

		/// <summary>
		/// Free some memory
		/// No locking when user the locked is locked
		/// </summary>
		public void FreeMemory()
		{
			if (!Monitor.TryEnter(mailboxArr))
				return;

			try
			{
				foreach (Mailbox temp in mailboxArr)
					temp.FreeMemory();
			}
			finally
			{
				Monitor.Exit(mailboxArr);
			}
		}

		/// <summary>
		/// Given a submailbox name, return a string suitable for keying into the mailboxHash
		/// </summary>
		/// <param name="subFolderName">Name of mailbox</param>
		/// <returns>A string suitable for keying into the mailboxHash</returns>
		private string GetMailboxHashKey(string subFolderName)
		{
			return subFolderName.Trim().ToUpperInvariant();
		}

		public void AttachMailbox(string subFolderName)
		{
			lastAccessDate = System.DateTime.Now;

			//coded so this can't be injected by humans, but who knows what machines can do...

			if (subFolderName.IndexOfAny(@"\:*?<>|""".ToCharArray()) != -1)
				return;

			Mailbox mailbox = null;
			subFolderName = subFolderName.Replace("/", @"\");

			foreach (MailboxInfo temp in subMailboxPaths)
			{
				if (subFolderName.ToUpperInvariant() == temp.name.ToUpperInvariant())
					return;
			}

			//the mailbox didn't already exist so lets put it in our respective collections
			mailbox = new Mailbox(System.IO.Path.Combine(path, string.Format("{0}{1}", subFolderName.Replace('\\', System.IO.Path.DirectorySeparatorChar), System.IO.Path.DirectorySeparatorChar)), subFolderName);
			mailbox.sizeUpdateEvent += new MailboxSizeUpdateDelegate(UpdateMailboxSize);
			subMailboxPaths.Add(new MailboxInfo(subFolderName, mailbox.Size));

			subscribedList.Add(subFolderName);
			Save();

			lock (mailboxArr)
			{
				mailboxArr.Add(mailbox);
				mailboxHash[GetMailboxHashKey(subFolderName)] = mailbox;
			}
		}

		public bool CreateMailbox(string mailboxName)
		{
			lastAccessDate = System.DateTime.Now;

			if (mailboxName.IndexOfAny(@"\:*?<>|""".ToCharArray()) != -1)
				return false;

			//less likely to happen, but should protect against inter-relative paths anyway
			if (mailboxName.IndexOf("..") != -1
				|| mailboxName.StartsWith(@"."))
				return false;

			Mailbox mailbox = null;

			// We don't need leading ./
			if (mailboxName.StartsWith("./"))
				mailboxName = mailboxName.TrimStart('.');

			mailboxName = mailboxName.Replace("/", @"\").TrimStart('\\');

			if (mailboxName.Trim('\\').IsNullOrEmpty())
                return false;

			foreach (MailboxInfo temp in subMailboxPaths)
			{
				if (mailboxName.ToUpperInvariant() == temp.name.ToUpperInvariant())
					return false;
			}

			//the mailbox didn't already exist so lets put it in our respective collections
			if (!Mailbox.Create(System.IO.Path.Combine(path, mailboxName.Trim('\\').Replace('\\', System.IO.Path.DirectorySeparatorChar)), mailboxName, out mailbox))
				return false;
			mailbox.sizeUpdateEvent += new MailboxSizeUpdateDelegate(UpdateMailboxSize);
			subMailboxPaths.Add(new MailboxInfo(mailboxName, 0));
			subscribedList.Add(mailboxName);

			lock (mailboxArr)
			{
				mailboxArr.Add(mailbox);
				mailboxHash[GetMailboxHashKey(mailboxName)] = mailbox;
			}
			Save();
			return true;
		}


		public bool DeleteMailbox(string mailboxName, out string rejectionInfo)
		{
			lastAccessDate = System.DateTime.Now;
			string tempStr;
			bool foundMailbox = false;
			bool foundChild = false;
			string[] strList = new string[0];
			Mailbox mailbox;
			int idx = 0;
			string mailboxHashKey = GetMailboxHashKey(mailboxName);

			rejectionInfo = "";

			mailboxName = mailboxName.Replace("/", @"\").ToUpperInvariant();

			if (mailboxName == "INBOX")
			{
				rejectionInfo = "can't delete inbox";
				return false;
			}

			// check if this mailbox is a parent mailboxes and
			// if mailbox exists, record its index
			for (int i = 0; i < subMailboxPaths.Count; i++)
			{
				tempStr = subMailboxPaths[i].name.ToUpperInvariant();
				if (tempStr == mailboxName)
				{
					idx = i;
					foundMailbox = true;
				}
				else if (tempStr.StartsWith(mailboxName + @"\"))
				{
					foundChild = true;
				}
			}

			// confirm that the mailbox exists
			if (!foundMailbox)
			{
				rejectionInfo = "mailbox does not exist";
				return false;
			}

			//Remove existing messages
			mailbox = GetMailbox(mailboxName);
			if (mailbox == null)
			{
				rejectionInfo = "mailbox does not exist";
				return false;
			}
			else if (mailbox.NoSelect)
			{
				if (foundChild)
				{
					rejectionInfo = "mailbox is not selectable and has inferior hierarchical names";
					return false;
				}
			}

			try
			{
				// delete messages in this mailbox
				if (Directory.Exists(mailbox.RootDirectory))
					strList = Directory.GetFiles(mailbox.RootDirectory, "*.eml");//We removed all *.inf stuff

				mailbox.NoSelect = true;
				mailbox.ClearMessages();
				mailbox.SaveState(true);

				// delete all of the sub mailbox files.
				foreach (String tempFile in strList)
					File.Delete(tempFile);

				if (!foundChild)
				{
					// we can delete the references in the mailbox manager
					// remove them from list
					subMailboxPaths.RemoveAt(idx);

					// unsubscribe - I don't think you need to be subscribed to delete it, regardless we should remove any subscription on the folder.
					lock (subscribedList.SyncRoot)
					{
						for (int i = 0; i < subscribedList.Count; i++)
						{
							if (((String)subscribedList[i]).ToLowerInvariant() == mailboxName.ToLowerInvariant())
							{
								subscribedList.RemoveAt(i);
								break;
							}
						}
					}

					// remove from hash
					if (mailboxHash.ContainsKey(mailboxHashKey))
					{
						lock (mailboxArr)
						{
							mailboxHash.Remove(mailboxHashKey);
							for (int i = 0; i < mailboxArr.Count; i++)
							{
								if (mailboxArr[i] == mailbox)
								{
									mailboxArr.RemoveAt(i);
									break;
								}
							}
						}
					}
				}
			}
			catch
			{
				rejectionInfo = "Unknown error";
				return false;
			}

			Save();
			return true;
		}


		public bool RenameMailbox(string existingMailboxName, string newMailboxName, out string rejectionInfo)
		{
			lastAccessDate = System.DateTime.Now;

			existingMailboxName = existingMailboxName.Replace("/", @"\");
			newMailboxName = newMailboxName.Replace("/", @"\");

			rejectionInfo = "";

			string tempStr;
			string fullNewMbName;
			string newMbUppercase = newMailboxName.ToUpperInvariant();
			string exMbUppercase = existingMailboxName.ToUpperInvariant();
			ArrayList tempList = new ArrayList();
			Mailbox existingMailbox, newMailbox;
			ArrayList existingMailboxList = new ArrayList();
			ArrayList newMailboxList = new ArrayList();

			//less likely to happen, but should protect against inter-relative paths and special files anyway
			if (newMailboxName.IndexOfAny(@"/:*?<>|""".ToCharArray()) != -1)
			{
				rejectionInfo = @"the new mailbox name cannot contain any of the following: \/:*?<>|""";
				return false;
			}
			if (newMailboxName.IndexOf("..") != -1
				|| newMailboxName.StartsWith(@".")
				|| newMailboxName.StartsWith(@"\"))
			{
				return false;
			}

			if (newMbUppercase == exMbUppercase)
			{
				//User only wanted to change case in name
				foreach (MailboxInfo temp in subMailboxPaths)
					if (temp.name == existingMailboxName)
						temp.name = newMailboxName;

				Save();
				return true;
			}
			if (existingMailboxName.ToUpperInvariant() == "INBOX")
			{
				//eww, that's no fun
				if (!CreateMailbox(newMailboxName))
				{
					rejectionInfo = "failed to rename Inbox";
					return false;
				}
				newMailbox = GetMailbox(newMailboxName);

				// copy all messages to the new folder
				TransferMessages(Inbox, newMailbox);
			}
			else
			{
				rejectionInfo = "failed to rename mailbox";

				//start by getting all of the instanced mailboxes involved
				foreach (MailboxInfo info in subMailboxPaths)
				{
					if (info.name.ToUpperInvariant() == exMbUppercase || info.name.ToUpperInvariant().StartsWith(exMbUppercase + @"\"))
					{
						if (info.name.ToUpperInvariant() == newMailboxName.ToUpperInvariant())
							return false;//move similar to new name

						existingMailbox = GetMailbox(info.name);
						if (existingMailbox == null)
							return false;

						existingMailboxList.Add(existingMailbox);

						fullNewMbName = newMailboxName + info.name.Substring(exMbUppercase.Length);

						//create the new one
						newMailbox = null;
						if (!Mailbox.Create(System.IO.Path.Combine(path, fullNewMbName.Replace('\\', System.IO.Path.DirectorySeparatorChar)), info.name, out newMailbox))
							return false;
						newMailboxList.Add(newMailbox);
					}
				}

				// rename the mailbox entries
				tempStr = String.Empty;
				for (int i = 0; i < subMailboxPaths.Count; i++)
				{
					MailboxInfo temp = subMailboxPaths[i];
					if (temp.name.ToUpperInvariant() == exMbUppercase || temp.name.ToUpperInvariant().StartsWith(exMbUppercase + @"\"))
					{
						tempStr = newMailboxName + temp.name.Substring(exMbUppercase.Length);
						temp.name = tempStr;
					}
				}

				//ensure that all of the needed mailboxes exist
				string[] mailboxes = tempStr.Split('\\');
				for (int i = 0; i < mailboxes.Length - 1; i++) //intentional skip a path name
				{
					string mailboxName = string.Join("\\", mailboxes, 0, i+1);
					Mailbox possibleParent = GetMailbox(mailboxName);
					if (possibleParent == null)
						CreateMailbox(mailboxName.Replace("\\", "/"));
				}

				//transfer all of the messages

				TransferMessages(existingMailboxList, newMailboxList);

				//remove all of the instanced mailboxes
				lock (mailboxArr)
				{
					mailboxArr.Clear();
					mailboxHash.Clear();
				}
			}

			//serialize
			Save();
			return true;
		}

		/// <summary>
		/// This will transfer any messages in the source mailbox to
		/// the destination mailbox
		/// </summary>
		/// <param name="srcMailbox"></param>
		/// <param name="destMailbox"></param>
		private void TransferMessages(ArrayList srcMailboxList, ArrayList destMailboxList)
		{
			if (srcMailboxList.Count != destMailboxList.Count)
				throw new Exception("srcMailboxList and destMailboxList have different lengths");

			for (int i = 0; i < srcMailboxList.Count; i++)
				TransferMessages((Mailbox)srcMailboxList[i], (Mailbox)destMailboxList[i]);
		}
		private void TransferMessages(Mailbox srcMailbox, Mailbox destMailbox)
		{
			if (srcMailbox == null || destMailbox == null)
				throw new Exception("a source or destination mailbox was null");

			MailMessage message;
			uint x;

			List<MailMessage> arr = srcMailbox.MessageArr;

			for (int l = 0; l < arr.Count; l++)
			{
				message = arr[l];
				// Copy it to the other mailbox
				destMailbox.AddMessageCopy(message, out x);
				message.Flags.isDeleted = true;
			}

			srcMailbox.Expunge(new ArrayList());
			destMailbox.SaveState(true);
		}

		public bool Subscribe(string mailboxName, out string rejectionInfo)
		{
			lastAccessDate = System.DateTime.Now;

			mailboxName = mailboxName.Replace("/", @"\");

			string tempStr = mailboxName.ToUpperInvariant();
			Mailbox mailbox = null;

			rejectionInfo = "";

			foreach (string temp in subscribedList)
			{
				if (temp.Replace("/", @"\").ToUpperInvariant() == tempStr)
					return true;
			}

			mailbox = GetMailbox(mailboxName);

			if (mailbox == null)
			{
				rejectionInfo = "mailbox does not exist";
				return false;
			}

			subscribedList.Add(mailboxName);
			mailbox.SaveState(true);
			Save();
			return true;
		}

		public bool Unsubscribe(string mailboxName, out string rejectionInfo)
		{
			lastAccessDate = System.DateTime.Now;

			string tempStr = mailboxName.Replace("/", @"\").ToUpperInvariant();
			Mailbox mailbox = null;
			bool removed = false;

			rejectionInfo = "";

			for (int i = 0; i < subscribedList.Count; i++)
			{
				if (((String)subscribedList[i]).Replace("/", @"\").ToUpperInvariant() == tempStr)
				{
					subscribedList.RemoveAt(i);
					removed = true;
					break;
				}
			}

			if (!removed)
			{
				rejectionInfo = "mailbox was not subscribed to";
				return false;
			}

			mailbox = GetMailbox(mailboxName);
			if (mailbox != null)
				mailbox.SaveState(true);
			Save();
			return removed;
		}

		public bool AddMessage(string messagePath, string subFolderName, int size)
		{
			lastAccessDate = System.DateTime.Now;
			string tmp = "";
			return AddMessageToMailbox(messagePath, subFolderName, new MessageFlags(false, false, false, false, false, false, true), size, false, ref tmp);
		}

		public bool AddMessage(string messagePath, string subFolderName, int size, bool createMailbox)
		{
			lastAccessDate = System.DateTime.Now;
			string tmp = "";
			return AddMessageToMailbox(messagePath, subFolderName, new MessageFlags(false, false, false, false, false, false, true), size, createMailbox, ref tmp);
		}

		public bool AddMessage(string messagePath, string subFolderName, int size, ref string headerText)
		{
			lastAccessDate = System.DateTime.Now;
			return AddMessageToMailbox(messagePath, subFolderName, new MessageFlags(false, false, false, false, false, false, true), size, false, ref headerText);
		}

		public bool AddMessage(string messagePath, string subFolderName, int size, bool createMailbox, ref string headerText)
		{
			lastAccessDate = System.DateTime.Now;
			return AddMessageToMailbox(messagePath, subFolderName, new MessageFlags(false, false, false, false, false, false, true), size, createMailbox, ref headerText);
		}

		public bool AddMessage(string messagePath, string subFolderName, MessageFlags flags, int size, bool createMailbox)
		{
			lastAccessDate = System.DateTime.Now;
			string tmp = "";
			return AddMessageToMailbox(messagePath, subFolderName, flags, size, createMailbox, ref tmp);
		}

		private bool AddMessageToMailbox(string messagePath, string subFolderName, MessageFlags flags, int size, bool createMailbox, ref string headerText)
		{
			bool retVal;
			Mailbox mailbox = GetMailbox(subFolderName);
			if (mailbox == null)
			{
				if (subFolderName.IndexOf(@"\") > -1)
				{
					bool allgood = true;
					string[] mboxs = subFolderName.Split('\\');
					string bMbox="";
					foreach (string mbox in mboxs)
					{
						bMbox += mbox + @"\";
						string tMbox = bMbox.Trim('\\');
						if (GetMailbox(tMbox) == null)
						{
							//make this mailbox
							if (!CreateMailbox(tMbox.Replace(@"\", "/")))
							{
								allgood = false;
								mailbox = Inbox; //that might not go so well, but go for it
								break;
							}
						}
					}
					if (allgood == true)
						mailbox = GetMailbox(subFolderName);
				}
				else
				{
					// Get the message in another way, just in case it was missed
					// by not being attached before.  This can happen when dealing with folders
					// that begin with numbers like 2007 or 2007-SHF
					if (createMailbox && CreateMailbox(subFolderName))
					{
						mailbox = GetMailbox(subFolderName);
					}
					else
					{
						mailbox = Inbox;
					}
				}
			}
			if (mailbox == null)
			{
				mailbox = Inbox;
			}
			PingRequest.EmailSaved(address, subFolderName);
			if (headerText.Length > 0)
				retVal = mailbox.AddMessage(messagePath, flags, size, ref headerText);
			else
				retVal = mailbox.AddMessage(messagePath, flags, size);
			return retVal;
		}

		public void AddMessage(ref String messageText, string subFolderName, bool createMailbox)
		{
			lastAccessDate = System.DateTime.Now;
			Mailbox mailbox = GetMailbox(subFolderName);
			if (mailbox == null)
			{
				// Get the message in another way, just in case it was missed
				// by not being attached before.  This can happen when dealing with folders
				// that begin with numbers like 2007 or 2007-SHF
				if (createMailbox && CreateMailbox(subFolderName))
				{
					mailbox = GetMailbox(subFolderName);
				}
				else
				{
					mailbox = Inbox;
				}
			}
			PingRequest.EmailSaved(address, subFolderName);
			mailbox.AddMessage(ref messageText, new MessageFlags(false, false, false, false, false, false, true));

		}

		public void Save()
		{
			lastAccessDate = System.DateTime.Now;
			Serialize();
		}

		public static string GetHashKey(string emailAddress)
		{
				return emailAddress.Trim().ToUpperInvariant();
		}
	}
}
