/*
 * Represents one mailing list stored in its own directory: settings live in list.xml, and regular
 * and digest subscribers live in two plain text files with one address per line. The constructor
 * normalizes the name and moderator, then Load parses list.xml into the settings, digest settings,
 * kill list and poster list. CanPost combines the moderator, kill list, permission type, poster
 * list and both subscriber files to decide who may post. Each subscriber file has its own lock
 * object, and setting or adding addresses on one file then removes them from the other. Save
 * writes the XML to a temp file, and Create builds the directory, mailboxes and first list.xml.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Text;
using System.Globalization;

using EvbeDex.Common;
using EvbeDex.ZallaLio.Archiving;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Spam;
using EvbeDex.ZallaLio.AutoResponse;
using EvbeDex.ZallaLio.MessageProcessing;

namespace EvbeDex.ZallaLio.MailStore
{
	public class List  
	{
		/// <summary>
		/// Trimmed in the constructor, so the instance and static GetHashKey produce the same key
		/// for the same name.
		/// </summary>
		public string name = "";
		public string directory = "";
		public string description = "";
		/// <summary>
		/// Set lowercased by the constructor, but Load_ListInfo overwrites it with the raw text
		/// from list.xml when a moderator element is present.
		/// </summary>
		public string moderator = "";
		public ListBaseSettings settings = new ListBaseSettings();
		public ListDigestSettings digestSettings = new ListDigestSettings();
		/// <summary>
		/// Both arrays are replaced wholesale by Load; IsPoster and IsKilled compare against them
		/// after trimming and lowercasing each entry.
		/// </summary>
		public string[] posterList = new string[0];
		public string[] killList = new string[0];

		/// <summary>
		/// Filled in by Load from the directory; every subscriber method depends on Load having run
		/// first.
		/// </summary>
		string subscribedFilePath = "";
		string digestSubscribedFilePath = "";

		/// <summary>
		/// Guards reading and writing list.xml; the two subscriber file locks are separate, so
		/// settings I/O and subscriber I/O do not block each other.
		/// </summary>
		private object dataSetLockObj = new object();
		private object subscriberFileLockObj = new object();
		private object digestSubscriberFileLockObj = new object();

		/// <summary>
		/// Passes empty strings for moderator and description; Load can still fill both from
		/// list.xml.
		/// </summary>
		public List(string directory, string name): this(directory, name, "", "")
        {

        }
		public List(string directory, string name, string moderator, string description)
		{
            // Trim and ToLower throw on null, so name and moderator must not be null.
            this.name = name.Trim();
			this.directory = directory;
            this.moderator = moderator.Trim().ToLower();
			this.description = description;

			// Must come last because Load overwrites description and moderator when list.xml
			// contains them.
			Load();
		}

        /// <summary>
        /// Uppercases the already-trimmed name, e.g. " News " becomes "NEWS", matching the static
        /// GetHashKey(" News ").
        /// </summary>
        public string GetHashKey()
        {
            return name.ToUpper();
        }

        /// <summary>
        /// Returns true when the digest should be sent now; digestSize is in bytes.
        /// </summary>
        public bool CheckDigestTrigger(long digestSize)
        {
            // A date more than two years ahead, such as DateTime.MaxValue set by
            // UpdateNextSendDate for trigger types without a schedule, is recomputed from the
            // current trigger type before it is tested.
            if (digestSettings.nextSendDate.Year > DateTime.Now.Year + 2)
                UpdateNextSendDate();

            switch (digestSettings.sendTriggerType)
            {
                case DigestSendTriggerType.Manual:
                    return false;
                case DigestSendTriggerType.SizeExceeds:
                    // Converts bytes to whole kilobytes and requires a strict excess, e.g.
                    // digestSize 5000 gives 4 KB, which triggers only when sendTriggerSize is 3 or
                    // less.
                    return (digestSettings.sendTriggerSize < (int)(digestSize / 1024));
                default: //case DigestTriggerType.UserDefined
                    // Handles Daily, Weekly, Biweekly, Monthly and UserDefined alike: the digest
                    // is due once nextSendDate has passed.
                    return DateTime.Compare(digestSettings.nextSendDate, DateTime.Now) < 0;
            }
        }

        /// <summary>
        /// Schedules the next send relative to the current time, not to the previous nextSendDate.
        /// </summary>
        public void UpdateNextSendDate()
        {
            switch (digestSettings.sendTriggerType)
            {
                case DigestSendTriggerType.Biweekly:
                    digestSettings.nextSendDate = DateTime.Now.AddDays(14);
                    break;
                case DigestSendTriggerType.Daily:
                    digestSettings.nextSendDate = DateTime.Now.AddDays(1);
                    break;
                case DigestSendTriggerType.Monthly:
                    digestSettings.nextSendDate = DateTime.Now.AddMonths(1);
                    break;
                case DigestSendTriggerType.UserDefined:
                    // For UserDefined, sendTriggerSize is read as a number of days, e.g. 3 sets
                    // the next send three days from now.
                    digestSettings.nextSendDate = DateTime.Now.AddDays(digestSettings.sendTriggerSize);
                    break;
                case DigestSendTriggerType.Weekly:
                    digestSettings.nextSendDate = DateTime.Now.AddDays(7);
                    break;
                default:
                    // Manual and SizeExceeds land here; MaxValue keeps the date check from ever
                    // firing, and CheckDigestTrigger recomputes it on each call.
                    digestSettings.nextSendDate = DateTime.MaxValue;
                    break;
            }
        }
		#region MessageProcessing Methods
		/// <summary>
		/// Checks run in a fixed order: the moderator is admitted before the kill list is checked,
		/// and the kill list beats every permission setting below it.
		/// </summary>
		public bool CanPost(string address)
		{
			if (address.Trim().ToLower() == moderator.Trim().ToLower())
				return true;

			if (IsKilled(address))
				return false;

            if (settings.postingPermissions == PostPermissionType.Anyone)
				return true;

			// Poster-list membership counts only when enabled, and it is checked before the
			// Moderator rule, so listed posters get in even on a moderator-only list.
			if (settings.enablePosterList && IsPoster(address))
				return true;
											
			if (settings.postingPermissions == PostPermissionType.Moderator)
				return false;
			
			// Reached only for the Subscribers permission type; an address on either the regular
			// or the digest file may post.
			if (IsSubscriber(address))
				return true;
			
			return false;
		}
		/// <summary>
		/// Case-insensitive, whitespace-trimmed linear search; for an array, SyncRoot is the array
		/// itself.
		/// </summary>
		private bool IsKilled(string address)
		{
			string trimAddr = address.Trim().ToLower();

			lock (this.killList.SyncRoot)
			{
				for (int x = 0; x < this.killList.Length; x++)
				{
					if (trimAddr == killList[x].Trim().ToLower())
						return true;
				}
			}
			return false;
		}
		private bool IsPoster(string address)
		{
			string trimAddr = address.Trim().ToLower();

			lock (this.posterList.SyncRoot)
			{
				for (int x = 0; x < this.posterList.Length; x++)
				{
					if (trimAddr == posterList[x].Trim().ToLower())
						return true;
				}
			}
			return false;
		}
        /// <summary>
        /// Compares the trimmed, lowercased address with each raw line, so a match depends on the
        /// file holding lowercased entries, as SetSubscribers and AddSubscribers write them.
        /// </summary>
        public bool IsRegularSubscriber(string address)
        {
            string s = address.Trim().ToLower();
            bool retVal = false;

            try
            {
                lock (this.subscriberFileLockObj)
                {
                    using (StreamReader stream = new StreamReader(this.subscribedFilePath, Encoding.Default))
                    {
                        string line = stream.ReadLine();
                        while (line != null)
                        {
                            if (line == s)
                            {
                                retVal = true;
                                break;
                            }
                            line = stream.ReadLine();
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return retVal;
        }
        /// <summary>
        /// Same lookup as IsRegularSubscriber, run against the digest file under the digest lock.
        /// </summary>
        public bool IsDigestSubscriber(string address)
        {
            string s = address.Trim().ToLower();
            bool retVal = false;

            try
            {
                lock (this.digestSubscriberFileLockObj)
                {
                    using (StreamReader stream = new StreamReader(this.digestSubscribedFilePath, Encoding.Default))
                    {
                        string line = stream.ReadLine();
                        while (line != null)
                        {
                            if (line == s)
                            {
                                retVal = true;
                                break;
                            }
                            line = stream.ReadLine();
                        }
                    }
                }
            }
            catch
            {
                return false;
            }

            return retVal;
        }
		public bool IsSubscriber(string address)
		{
            // Short-circuits, so the digest file is read only when the regular file has no match.
            return IsRegularSubscriber(address) || IsDigestSubscriber(address);
		}
		/// <summary>
		/// Overwrites the whole file; GetFilePath throws for any type it does not map.
		/// </summary>
		public void SetFileText(ListFileType listFileType, string text)
		{
			using (StreamWriter writer = new StreamWriter(this.GetFilePath(listFileType), false, Encoding.Default ))
				writer.Write(text);
		}

		/// <summary>
		/// Returns an empty string when the file does not exist rather than throwing.
		/// </summary>
		public string GetFileText(ListFileType listFileType)
		{
			string retVal = "";
			string filePath = GetFilePath(listFileType);

            if (File.Exists(filePath))
            {
                using (StreamReader stream = new StreamReader(filePath, Encoding.Default))
                    retVal = stream.ReadToEnd();
            }
            else
                return "";

			return retVal;
		}
		/// <summary>
		/// Maps each text-template type to a fixed file name in the list directory; any other value
		/// throws.
		/// </summary>
		public string GetFilePath(ListFileType listFileType)
		{
			switch (listFileType)
			{
				case ListFileType.DigestFooter:
					return Path.Combine(this.directory, "digestFooter.txt");
				case ListFileType.DigestHeader:
					return Path.Combine(this.directory, "digestHeader.txt");
				case ListFileType.DigestSeparator:
					return Path.Combine(this.directory, "digestSeparator.txt");
				case ListFileType.Footer:
					return Path.Combine(this.directory, "footer.txt");
				case ListFileType.Header:
					return Path.Combine(this.directory, "header.txt");
				case ListFileType.HelpResponse:
					return Path.Combine(this.directory, "helpResponse.txt");
				case ListFileType.SubscribeResponse:
					return Path.Combine(this.directory, "subscribeResponse.txt");
				default:
					throw new Exception(string.Format("Invalid mailing list file type: {0}.", listFileType.ToString()));
			}
		}

		/// <summary>
		/// Feeds arrays of subscribers to the feed function.  Currently used to optimize the List mailing process.
        /// Does not use the dataset lock (was causing blocking with huge volumes of mail)
		/// </summary>
		/// <param name="feedFunction"></param>
		/// <param name="countPerFeed"></param>
		public void FeedSubscribers(ListSubcriberFeederDelegate feedFunction, int countPerFeed)
		{
			int count = 0;
			string s = "";
			// The batch buffer holds at least 10 entries, e.g. countPerFeed 3 still yields batches
			// of 10.
			string[] returnArray = new string[(countPerFeed < 10) ? 10 : countPerFeed];
				
			if (!File.Exists(this.subscribedFilePath))
			{
				// With no file the delegate is still called once, with an empty array.
				feedFunction(new string[0]); //Let feeder know we're done
				return;
			}

			lock (this.subscriberFileLockObj)
			{
				using (StreamReader stream = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					s = stream.ReadLine();
					while (s != null)
					{
						// The same buffer is passed on each full batch and refilled after the call
						// returns, so the delegate must use or copy its contents before returning.
						if (count >= returnArray.Length) //Cut off at array size
						{
							feedFunction(returnArray);
							count = 0;
						}

						// Lines go out exactly as read, without trimming or lowercasing, and blank
						// lines are included.
						returnArray[count++] = s;
						s = stream.ReadLine();
					}

					// copy to array that isn't too large
					string[] tempArray = new string[count];
					for (int i = 0; i < tempArray.Length; i++)
						tempArray[i] = returnArray[i];

					// The final call always happens and gets a fresh array sized to the remainder;
					// e.g. 25 lines with batch size 10 feeds 10, 10, then 5, while exactly 20
					// lines feeds 10 and then a final 10.
					feedFunction(tempArray); //Let feeder know we're done
				}
			}
		}
		/// <summary>
		/// Gets the a list of all subscribers listed in the subscriber file.  
		/// </summary>
		/// <returns></returns>
		public string[] GetSubscribers()
		{
			// Returns every raw line, blank ones included, or an empty array when the file is
			// absent.
			string line;
			ArrayList retList = new ArrayList();

			if (!File.Exists(this.subscribedFilePath))
                return new string[0];

			lock (this.subscriberFileLockObj)
			{
				using (StreamReader stream = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					line = stream.ReadLine();
					while (line != null)
					{						
						retList.Add(line);
						line = stream.ReadLine();
					}
				}
			} //End lock

			string[] retArray = (string[])retList.ToArray(typeof(string));
			return retArray;
		}
		/// <summary>
		/// Sets the entire list of subscriber to be the array of addresses sent in.
		/// </summary>
		/// <param name="subscribers"></param>
		public void SetSubscribers(string[] subscribers)
		{
			lock (this.subscriberFileLockObj)
			{
				// Opens with append set to false, so the file is replaced by exactly the entries
				// given.
				using (StreamWriter stream = new StreamWriter(this.subscribedFilePath, false, Encoding.Default))
				{					
					for (int i = 0; i < subscribers.Length; i++)
					{
						// The length check is made before trimming, so an entry of only spaces is
						// written as an empty line.
						if (subscribers[i].Length > 0)
							stream.WriteLine(subscribers[i].Trim().ToLower());
					}
				}
			}  //End lock

            // Should remove addresses from the digest list
            this.RemoveDigestSubscribers(subscribers);
		}
		/// <summary>
		/// Adds subscribers to the current list, first checking to see if the address already exists.
		/// </summary>
		/// <param name="newSubscribers"></param>
		public void AddSubscribers(string[] newSubscribers)
		{
			string s = "";
            bool firstLine = true;

            // With no file yet, SetSubscribers creates it and also clears these addresses from the
            // digest file.
            if (!File.Exists(this.subscribedFilePath))
            {
                this.SetSubscribers(newSubscribers);
                return;
            }

			lock (this.subscriberFileLockObj)
			{
				// Normalizes the caller's array in place, which changes the strings the caller
				// sees.
				for (int i = 0; i < newSubscribers.Length; i++)
					newSubscribers[i] = newSubscribers[i].Trim().ToLower();
				using (StreamReader stream = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					s = stream.ReadLine();
					while (s != null)
					{
						for (int i = 0; i < newSubscribers.Length; i++)
                        {
                            if (firstLine)
                                newSubscribers[i] = newSubscribers[i].Trim().ToLower();

							// An address already in the file is blanked so it is skipped when
							// appending; two equal new entries are not compared with each other,
							// so both get appended.
							if (s == newSubscribers[i])
								newSubscribers[i] = "";
                        }

                        firstLine = false;
						s = stream.ReadLine();
					}
				}

				// Opens in append mode, so existing lines are left as they were.
				using (StreamWriter stream = new StreamWriter(this.subscribedFilePath, true, Encoding.Default))
				{
					for (int i = 0; i < newSubscribers.Length; i++)
					{
						if (newSubscribers[i].Length > 0)
							stream.WriteLine(newSubscribers[i]);
					}
				}
			} //End lock

            // Should remove addresses from the digest list
            this.RemoveDigestSubscribers(newSubscribers);
		}
		/// <summary>
		/// Removes subscribers from the current list of regular subcribers.
		/// </summary>
		/// <param name="subscribers"></param>
		public void RemoveSubscribers(string[] subscribers)
		{
			ArrayList newSubField = new ArrayList();
			ArrayList deleteSubField = new ArrayList();

			string[] deleteSubs;

			string s = "";
            bool isDelete = false;

            if (!File.Exists(this.subscribedFilePath))
                return;          

			lock (this.subscriberFileLockObj)
			{
				using (StreamReader stream = new StreamReader(this.subscribedFilePath, Encoding.Default))
				{
					// Normalizes the caller's array in place so that it matches the lowercased
					// lines in the file.
					for (int i = 0; i < subscribers.Length; i++)
						subscribers[i] = subscribers[i].Trim().ToLower();

					// First loop. We want to record which ones to keep (stick in new), and which ones to delete possibly 
					//	Then we have to loop again to make sure we'll delete them
					s = stream.ReadLine();
					while (s != null)
					{                        
						for (int i = 0; i < subscribers.Length; i++)
                        {
							if (s == subscribers[i])
							{
								// Records each file line that matches, so an address present twice
								// is recorded twice and both copies are dropped.
								deleteSubField.Add(subscribers[i]);
								break;
							}
                        }

						s = stream.ReadLine();
					}

					// If there's nothing to delete, just don't perform anything!
					if (deleteSubField.Count == 0)
						return;
					// Leaving here exits the using block and the lock, so the file is left
					// untouched when no address matched.
					deleteSubs = (string[])deleteSubField.ToArray(typeof(string));

					// Rewinds the underlying stream so the second pass reads the file again from
					// the start.
					stream.BaseStream.Seek(0, SeekOrigin.Begin); // return to beginning

					s = stream.ReadLine();
					while (s != null)
					{
						// Despite its name, isDelete set to true means the line is kept; it turns
						// false only when the line is one of the matched addresses.
						isDelete = true;
						for (int i = 0; i < deleteSubs.Length; i++)
						{
							if (s == deleteSubs[i])
							{
								isDelete = false;
								break;
							}
						}

						if (isDelete)
							newSubField.Add(s);						

						s = stream.ReadLine();
					}
				}

				// Rewrites the file with the kept lines; blank lines are dropped as well. Example:
				// lines a, b, c with input " B " keeps a and c.
				using (StreamWriter stream = new StreamWriter(this.subscribedFilePath, false, Encoding.Default))
				{
					for (int i = 0; i < newSubField.Count; i++)
					{
						s = (string)newSubField[i];
						if (s.Length > 0)
							stream.WriteLine(s);
					}
				}
			}  //End lock
		}
        /// <summary>
        /// Feeds arrays of subscribers to the feed function.  Currently used to optimize the List mailing process.
        /// Does not use the dataset lock (was causing blocking with huge volumes of mail)
        /// </summary>
        /// <param name="feedFunction"></param>
        /// <param name="countPerFeed"></param>
        public void FeedDigestSubscribers(ListSubcriberFeederDelegate feedFunction, int countPerFeed)
        {
            int count = 0;
            string s = "";
            string[] returnArray = new string[(countPerFeed < 10) ? 10 : countPerFeed];

            if (!File.Exists(this.digestSubscribedFilePath))
            {
                feedFunction(new string[0]); //Let feeder know we're done
                return;
            }

            lock (this.digestSubscriberFileLockObj)
            {
                using (StreamReader stream = new StreamReader(this.digestSubscribedFilePath, Encoding.Default))
                {
                    s = stream.ReadLine();
                    while (s != null)
                    {
                        if (count >= returnArray.Length) //Cut off at array size
                        {
                            feedFunction(returnArray);
                            count = 0;
                        }

                        returnArray[count++] = s;
                        s = stream.ReadLine();
                    }

                    // copy to array that isn't too large
                    string[] tempArray = new string[count];
                    for (int i = 0; i < tempArray.Length; i++)
                        tempArray[i] = returnArray[i];

                    feedFunction(tempArray); //Let feeder know we're done
                }
            }
        }
        /// <summary>
        /// Gets the a list of all subscribers listed in the subscriber file.  
        /// </summary>
        /// <returns></returns>
        public string[] GetDigestSubscribers()
        {
            string line;
            ArrayList retList = new ArrayList();

            if (!File.Exists(this.digestSubscribedFilePath))
                return new string[0];

            lock (this.digestSubscriberFileLockObj)
            {
                using (StreamReader stream = new StreamReader(this.digestSubscribedFilePath, Encoding.Default))
                {
                    line = stream.ReadLine();
                    while (line != null)
                    {
                        retList.Add(line);
                        line = stream.ReadLine();
                    }
                }
            } //End lock

            string[] retArray = (string[])retList.ToArray(typeof(string));
            return retArray;
        }
        /// <summary>
        /// Sets the entire list of subscriber to be the array of addresses sent in.
        /// </summary>
        /// <param name="subscribers"></param>
        public void SetDigestSubscribers(string[] subscribers)
        {
            lock (this.digestSubscriberFileLockObj)
            {
                using (StreamWriter stream = new StreamWriter(this.digestSubscribedFilePath, false, Encoding.Default))
                {
                    for (int i = 0; i < subscribers.Length; i++)
                    {
                        if (subscribers[i].Length > 0)
                            stream.WriteLine(subscribers[i].Trim().ToLower());
                    }
                }
            }  //End lock

            // Should remove addresses from the regular list
            this.RemoveSubscribers(subscribers);
        }
        /// <summary>
        /// Adds subscribers to the current list, first checking to see if the address already exists.
        /// </summary>
        /// <param name="newDigestSubscribers"></param>
        public void AddDigestSubscribers(string[] newDigestSubscribers)
        {
            string s = "";
            bool firstLine = true;

            if (!File.Exists(this.digestSubscribedFilePath))
            {
                this.SetDigestSubscribers(newDigestSubscribers);
                return;
            }

            lock (this.digestSubscriberFileLockObj)
            {
                for (int i = 0; i < newDigestSubscribers.Length; i++)
                    newDigestSubscribers[i] = newDigestSubscribers[i].Trim().ToLower();
                using (StreamReader stream = new StreamReader(this.digestSubscribedFilePath, Encoding.Default))
                {
                    s = stream.ReadLine();
                    while (s != null)
                    {
                        for (int i = 0; i < newDigestSubscribers.Length; i++)
                        {
                            if (firstLine)
                                newDigestSubscribers[i] = newDigestSubscribers[i].Trim().ToLower();

                            if (s == newDigestSubscribers[i])
                                newDigestSubscribers[i] = "";
                        }

                        firstLine = false;
                        s = stream.ReadLine();
                    }
                }

                using (StreamWriter stream = new StreamWriter(this.digestSubscribedFilePath, true, Encoding.Default))
                {
                    for (int i = 0; i < newDigestSubscribers.Length; i++)
                    {
                        if (newDigestSubscribers[i].Length > 0)
                            stream.WriteLine(newDigestSubscribers[i]);
                    }
                }
            } //End lock

            // As with AddSubscribers, addresses already on the digest file were blanked above, so
            // only the newly appended ones are removed from the regular list.
            this.RemoveSubscribers(newDigestSubscribers); // Remove digest subscribers from regular list
        }
        /// <summary>
        /// Removes subscribers from the current list of regular digest subcribers.
        /// </summary>
        /// <param name="subscribers"></param>
        public void RemoveDigestSubscribers(string[] subscribers)
        {
            ArrayList newSubField = new ArrayList();
            ArrayList deleteSubField = new ArrayList();

            string[] deleteSubs;

            string s = "";
            bool isDelete = false;

            if (!File.Exists(this.digestSubscribedFilePath))
                return;

            lock (this.digestSubscriberFileLockObj)
            {
                using (StreamReader stream = new StreamReader(this.digestSubscribedFilePath, Encoding.Default))
                {
                    for (int i = 0; i < subscribers.Length; i++)
                        subscribers[i] = subscribers[i].Trim().ToLower();

                    // First loop. We want to record which ones to keep (stick in new), and which ones to delete possibly 
                    //	Then we have to loop again to make sure we'll delete them
                    s = stream.ReadLine();
                    while (s != null)
                    {
                        for (int i = 0; i < subscribers.Length; i++)
                        {
                            if (s == subscribers[i])
                            {
                                deleteSubField.Add(subscribers[i]);
                                break;
                            }
                        }

                        s = stream.ReadLine();
                    }

                    // If there's nothing to delete, just don't perform anything!
                    if (deleteSubField.Count == 0)
                        return;
                    // Nothing is rewritten when no line matched, because the return above exits
                    // early.
                    deleteSubs = (string[])deleteSubField.ToArray(typeof(string));

                    stream.BaseStream.Seek(0, SeekOrigin.Begin); // return to beginning

                    s = stream.ReadLine();
                    while (s != null)
                    {
                        isDelete = true;
                        for (int i = 0; i < deleteSubs.Length; i++)
                        {
                            if (s == deleteSubs[i])
                            {
                                isDelete = false;
                                break;
                            }
                        }

                        if (isDelete)
                            newSubField.Add(s);

                        s = stream.ReadLine();
                    }
                }

                using (StreamWriter stream = new StreamWriter(this.digestSubscribedFilePath, false, Encoding.Default))
                {
                    for (int i = 0; i < newSubField.Count; i++)
                    {
                        s = (string)newSubField[i];
                        if (s.Length > 0)
                            stream.WriteLine(s);
                    }
                }
            }  //End lock
        }

		#endregion
		#region Load and Save Methods
		/// <summary>
		/// The file paths are set before parsing, so the subscriber methods work even when list.xml
		/// cannot be read.
		/// </summary>
		private void Load()
		{			
			subscribedFilePath = Path.Combine(this.directory, "subscribers.txt");
            digestSubscribedFilePath = Path.Combine(this.directory, "digestSubscribers.txt");

			string elemName = "";
			string listFilePath;
            ArrayList killArray;
            ArrayList postArray;
            XmlTextReader xReader;

			lock (this.dataSetLockObj) //This dramatically increases performance!
			{				
				listFilePath = Path.Combine(this.directory, "list.xml");

                killArray = new ArrayList();
                postArray = new ArrayList();

                xReader = new XmlTextReader(listFilePath);
                // Leaves external resources such as DTDs unresolved while parsing.
                xReader.XmlResolver = null;
                try
                {
                    while (xReader.Read())
                    {
                        if (xReader.NodeType == XmlNodeType.Element)
                        {
                            elemName = xReader.Name.ToLower(CultureInfo.InvariantCulture);

                            // Element names are matched in lowercase, so the mixed-case names
                            // written by Save are found; each section reader consumes the stream
                            // up to its own end tag.
                            switch (elemName)
                            {
                                case ("listinfo"):
                                    Load_ListInfo(xReader);
                                    break;

                                case ("listoptions"):
                                    Load_ListOptions(xReader);
                                    break;

                                case ("digestoptions"):
                                    Load_DigestOptions(xReader);
                                    break;

                                case ("killlist"):
                                    Load_KillList(xReader, killArray);
                                    break;

                                // Save writes one PostList element per address, so this runs once
                                // per address and keeps appending to the same postArray; KillList
                                // works the same way.
                                case ("postlist"):
                                    Load_PostList(xReader, postArray);
                                    break;
                            }
                        }
                    }
                }
                catch { }
                finally
                {
                    xReader.Close();
                }

                // The arrays are replaced even when empty, so a list.xml without these sections
                // clears them.
                this.killList = (string[])killArray.ToArray(typeof(string));
                this.posterList = (string[])postArray.ToArray(typeof(string));
			} //End lock      
		}
		/// <summary>
		/// Text nodes are assigned to the most recently opened element name; an empty element
		/// produces no Text node and leaves the field unchanged.
		/// </summary>
		public void Load_ListInfo(XmlTextReader reader)
		{
			string elemName = "";

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "listinfo")
					return;

				if (reader.NodeType == XmlNodeType.Element)
				{
					elemName = reader.Name;
				}
				else if (reader.NodeType == XmlNodeType.Text)
				{
					switch (elemName.ToLower(CultureInfo.InvariantCulture))
					{
						case ("description"):
							description = reader.Value;
							break;
						case ("moderator"):
							// The moderator is stored as read, not lowercased; CanPost lowercases
							// both sides when comparing.
							moderator = reader.Value;
							break;
					}
				}	
			}
		}
		public void Load_ListOptions(XmlTextReader reader)
		{
			string elemName = "";

			while (reader.Read())
			{
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "listoptions")
					return;

				if (reader.NodeType == XmlNodeType.Element)
				{
					elemName = reader.Name;
				}
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (elemName.ToLower(CultureInfo.InvariantCulture))
                    {
                        case ("postingpermissions"):
                            settings.postingPermissions = GetPostPermissionType(reader.Value);
                            break;
                        case ("replytolist"):
                            settings.replyToList = StringToBool(reader.Value);
                            break;
                        case ("disablelistcommand"):
                            settings.disableListCommand = StringToBool(reader.Value);
                            break;
                        case ("disablesubscriptions"):
                            settings.disableSubscriptions = StringToBool(reader.Value);
                            break;
                        case ("enabledigest"):
                            settings.enableDigest = StringToBool(reader.Value);
                            break;
                        case ("enableposterlist"):
                            settings.enablePosterList = StringToBool(reader.Value);
                            break;
                        case ("prependsubject"):
                            settings.prependSubject = StringToBool(reader.Value);
                            break;
                        case ("subject"):
                            settings.subject = reader.Value;
                            break;
                        case ("requirepassword"):
                            settings.requirePassword = StringToBool(reader.Value);
                            break;
                        case ("password"):
                            settings.password = reader.Value;
                            break;
                        case ("useheader"):
                            settings.useHeader = StringToBool(reader.Value);
                            break;
                        case ("usetrailer"):
                            settings.useTrailer = StringToBool(reader.Value);
                            break;
                        case ("allowunsubscribeviasubject"):
                            settings.allowUnsubscribeViaSubject = StringToBool(reader.Value);
                            break;
                        // A value that does not parse is ignored and the previous value stays.
                        case ("maxmessagesize"):
                            try
                            {
                                settings.maxMessageSize = int.Parse(reader.Value);
                            }
                            catch { }
                            break;
                        case ("recipientspermessage"):
                            try
                            {
                                settings.recipientsPerMessage = int.Parse(reader.Value);
                            }
                            catch { }
                            break;
                        case ("disabled"):
                            settings.disabled = StringToBool(reader.Value);
                            break;
                        case ("sendsubscribeemail"):
                        // Both spellings are accepted on load; Save writes only
                        // sendSubscribeEmail.
                        case ("sendsubcribeemail"):
                            settings.sendSubscribeEmail = StringToBool(reader.Value);
                            break;
                        case ("sendunsubscribeemail"):
                            settings.sendUnsubscribeEmail = StringToBool(reader.Value);
                            break;
                    }
                }
			}
		}
		public void Load_DigestOptions(XmlTextReader reader)
		{
			string elemName = "";

			while (reader.Read())
			{
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "digestoptions")
					return;

				if (reader.NodeType == XmlNodeType.Element)
				{
					elemName = reader.Name;
				}
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (elemName.ToLower(CultureInfo.InvariantCulture))
                    {
                        case ("mailbox"):
                            digestSettings.mailbox = reader.Value;
                            break;
                        // This subject belongs to the digest section and is kept apart from the
                        // list subject because each section has its own reader.
                        case ("subject"):
                            digestSettings.subject = reader.Value;
                            break;
                        case ("stripnontextattachments"):
                            digestSettings.stripNonTextAttachments = StringToBool(reader.Value);
                            break;
                        case ("useseparator"):
                            digestSettings.useSeparator = StringToBool(reader.Value);
                            break;
                        case ("useheader"):
                            digestSettings.useHeader = StringToBool(reader.Value);
                            break;
                        case ("usetrailer"):
                            digestSettings.useTrailer = StringToBool(reader.Value);
                            break;
                        case ("sendtriggertype"):
                            digestSettings.sendTriggerType = GetTriggerType(reader.Value);
                            break;
                        case ("sendtype"):
                            digestSettings.sendType = GetSendType(reader.Value);
                            break;
                        case ("sendtriggersize"):
                            try
                            {
                                digestSettings.sendTriggerSize = int.Parse(reader.Value);
                            }
                            catch { }
                            break;
                        case ("lastsenddate"):
                            try
                            {
                                // DateTime.Parse uses the current culture, as does
                                // DateTime.ToString in WriteDigestOptions, so the saved dates read
                                // back under the same culture settings; a parse failure keeps the
                                // old value.
                                digestSettings.lastSendDate = DateTime.Parse(reader.Value);
                            }
                            catch { }
                            break;
                        case ("nextsenddate"):
                            try
                            {
                                digestSettings.nextSendDate = DateTime.Parse(reader.Value);
                            }
                            catch { }
                            break;
                    }
                }
			}
		}
        public void Load_KillList(XmlTextReader reader, ArrayList killArray)
        {
            string elemName = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "killlist")
                    return;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elemName = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (elemName.ToLower(CultureInfo.InvariantCulture))
                    {
                        case ("address"):
                            killArray.Add(reader.Value);
                            break;
                    }
                }
            }
        }
        public void Load_PostList(XmlTextReader reader, ArrayList postArray)
        {
            string elemName = "";

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLower() == "postlist")
                    return;

                if (reader.NodeType == XmlNodeType.Element)
                {
                    elemName = reader.Name;
                }
                else if (reader.NodeType == XmlNodeType.Text)
                {
                    switch (elemName.ToLower(CultureInfo.InvariantCulture))
                    {
                        case ("address"):
                            postArray.Add(reader.Value);
                            break;
                    }
                }
            }
        }		
		/// <summary>
		/// Writes all settings to list_temp.xml, then gives the temp, backup and final paths to
		/// DataManager.CommitTempFile, so list.xml is not opened for writing here.
		/// </summary>
		public void Save()
		{
			string tempFilePath = Path.Combine(this.directory, "list_temp.xml");
			string listFilePath = Path.Combine(this.directory, "list.xml");
			string backupFilePath = Path.Combine(this.directory, "list_bak.xml");

            XmlTextWriter writer;

			lock (this.dataSetLockObj) //This dramatically increases performance!
			{
                // Written as UTF-8, while the subscriber and template text files use
                // Encoding.Default.
                writer = new XmlTextWriter(tempFilePath, System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement(XmlConvert.EncodeName("List"));

                WriteListInfo(writer);
                WriteListOptions(writer);
                WriteDigestOptions(writer);
                WritePostList(writer);
                WriteKillList(writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
                writer = null;

				DataManager.CommitTempFile(tempFilePath, backupFilePath, listFilePath);
			} //End lock    
		}
        public void WriteListInfo(XmlTextWriter writer)
        {
            writer.WriteStartElement("ListInfo");

            writer.WriteElementString("description", this.description);
            writer.WriteElementString("moderator", this.moderator);

            writer.WriteEndElement();
        }
        public void WriteListOptions(XmlTextWriter writer)
        {
            writer.WriteStartElement("ListOptions");

            // Enums and bools are written with ToString, e.g. "Anyone" or "True", which the
            // lowercasing parsers at the end of this class read back.
            writer.WriteElementString("postingPermissions", this.settings.postingPermissions.ToString());
            writer.WriteElementString("replyToList", this.settings.replyToList.ToString());
            writer.WriteElementString("disableListCommand", this.settings.disableListCommand.ToString());
            writer.WriteElementString("disableSubscriptions", this.settings.disableSubscriptions.ToString());
            writer.WriteElementString("enableDigest", this.settings.enableDigest.ToString());
            writer.WriteElementString("enablePosterList", this.settings.enablePosterList.ToString());
            writer.WriteElementString("prependSubject", this.settings.prependSubject.ToString());
            writer.WriteElementString("subject", this.settings.subject);
            writer.WriteElementString("requirePassword", this.settings.requirePassword.ToString());
            writer.WriteElementString("password", this.settings.password);
            writer.WriteElementString("useHeader", this.settings.useHeader.ToString());
            writer.WriteElementString("useTrailer", this.settings.useTrailer.ToString());
            writer.WriteElementString("allowUnsubscribeViaSubject", this.settings.allowUnsubscribeViaSubject.ToString());
            writer.WriteElementString("maxMessageSize", settings.maxMessageSize.ToString());
            writer.WriteElementString("recipientsPerMessage", settings.recipientsPerMessage.ToString());
            writer.WriteElementString("disabled", settings.disabled.ToString());
            writer.WriteElementString("sendSubscribeEmail", settings.sendSubscribeEmail.ToString());
            writer.WriteElementString("sendUnsubscribeEmail", settings.sendUnsubscribeEmail.ToString());

            writer.WriteEndElement();
        }
        public void WriteDigestOptions(XmlTextWriter writer)
        {
            writer.WriteStartElement("DigestOptions");
            
            writer.WriteElementString("mailbox", this.digestSettings.mailbox);
            writer.WriteElementString("subject", this.digestSettings.subject);
            writer.WriteElementString("stripNonTextAttachments", this.digestSettings.stripNonTextAttachments.ToString());
            writer.WriteElementString("useSeparator", this.digestSettings.useSeparator.ToString());
            writer.WriteElementString("useHeader", this.digestSettings.useHeader.ToString());
            writer.WriteElementString("useTrailer", this.digestSettings.useTrailer.ToString());

            writer.WriteElementString("sendTriggerType", this.digestSettings.sendTriggerType.ToString());
            writer.WriteElementString("sendType", this.digestSettings.sendType.ToString());
            writer.WriteElementString("sendTriggerSize", this.digestSettings.sendTriggerSize.ToString());
            writer.WriteElementString("lastSendDate", this.digestSettings.lastSendDate.ToString());
            writer.WriteElementString("nextSendDate", this.digestSettings.nextSendDate.ToString());

            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes a separate PostList element around each address; an empty poster list writes
        /// nothing.
        /// </summary>
        public void WritePostList(XmlTextWriter writer)
        {
            foreach (string s in this.posterList)
            {
                writer.WriteStartElement("PostList");

                writer.WriteElementString("address", s);

                writer.WriteEndElement();
            }
        }
        public void WriteKillList(XmlTextWriter writer)
        {
            foreach (string s in this.killList)
            {
                writer.WriteStartElement("KillList");

                writer.WriteElementString("address", s);

                writer.WriteEndElement();
            }
        }
		#endregion
		#region Private Functions
		/// <summary>
		/// Matches enum names case-insensitively; unknown text becomes Weekly.
		/// </summary>
		private DigestSendTriggerType GetTriggerType(string triggerStr)
		{
			switch (triggerStr.ToLower())
			{
				case ("biweekly"):
					return DigestSendTriggerType.Biweekly;
				case ("daily"):
					return DigestSendTriggerType.Daily;
				case ("manual"):
					return DigestSendTriggerType.Manual;
				case ("monthly"):
					return DigestSendTriggerType.Monthly;
                case ("sizeexceeds"):
                    return DigestSendTriggerType.SizeExceeds;
				case ("userdefined"):
					return DigestSendTriggerType.UserDefined;
				case ("weekly"):
					return DigestSendTriggerType.Weekly;
				default:
					return DigestSendTriggerType.Weekly;
			}
		}
		/// <summary>
		/// Unknown text becomes Both.
		/// </summary>
		private DigestSendType GetSendType(string triggerStr)
		{
			switch (triggerStr.ToLower())
			{
				case ("both"):
					return DigestSendType.Both;
				case ("html"):
					return DigestSendType.HTML;
				case ("plaintext"):
					return DigestSendType.PlainText;
				default:
					return DigestSendType.Both;
			}
		}
		
		/// <summary>
		/// Only "true", in any case, is true; anything else, including "1" or "yes", is false.
		/// </summary>
		private bool StringToBool(string boolStr)
		{
			switch (boolStr.ToLower())
			{
				case ("true"):
					return true;
				default:
					return false;
			}
		}
		/// <summary>
		/// Unknown text becomes Moderator, under which CanPost admits only the moderator and, when
		/// the poster list is enabled, poster-list addresses.
		/// </summary>
		private PostPermissionType GetPostPermissionType(string permissionStr)
		{
			switch (permissionStr.ToLower())
			{
				case ("anyone"):
					return PostPermissionType.Anyone;
                case ("subscribers"):
                    return PostPermissionType.Subscribers;
				case ("moderator"):
					return PostPermissionType.Moderator;
				default:
					return PostPermissionType.Moderator;
			}
		}
		private string StripDomain(string email)
		{
			int c = email.LastIndexOf('@');
			if (c != -1)
				return email.Substring(c+1);
			return email;
		}
		#endregion
		#region New public static Methods
        /// <summary>
        /// Trims and uppercases, so it matches the instance GetHashKey for the same name.
        /// </summary>
        public static string GetHashKey(string listName)
        {
            return listName.Trim().ToUpper();
        }
		/// <summary>
		/// Returns false on any exception; list is assigned before the final Save, so a failure
		/// there leaves list set while still returning false.
		/// </summary>
		public static bool Create(string directory, string name, string domainName, string moderator, string description, out List list)
		{
            list = null;

            string fullName = string.Format("{0}@{1}", name, domainName);

            try
            {	// Create mailing list directory and set up basic stuff
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                MailboxManager msm = new MailboxManager(fullName, directory);
                msm.Rebuild();

                msm.CreateMailbox("Inbox");
                msm.CreateMailbox("Digest");

                msm.Save();

                // The constructor's Load finds no list.xml yet in a new directory and keeps the
                // given moderator and description; Save then writes the first list.xml.
                list = new List(directory, name, moderator, description);
                list.Save();
            }
            catch
            {
                return false;
            }
            return true;            
		}
		#endregion
	}
}
