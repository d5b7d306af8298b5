using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using RFC2822Header = EvbeDex.ZallaLio.Mime.RFC2822Header;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// For ZallaLio internal use only.
	/// 
	/// Manages a group file (.grp) that stores several messages in a single file.
	/// </summary>
	public class GroupFile
	{
		// Structure is GROUPFILEITEM(GROUPFILEITEM(UID(4),value(8)),GROUPFILEITEM(...))GROUPFILEITEM( (long)value = pointer to next block)
		//Each (xx) is a GROUPFILEITEM.
		//Each GROUPFILEITEM = uint[4] + long[8] = 12 bytes.  UID = 0 --> Block is not filled with uid entries.
		//Each file block contains 100 uint[4] + long[8] pairs + the long for the next block offset = (100 * (4 + 8)) + 8 = 1208 bytes.

		private GroupFileItem[] items = null;
		/// <summary>
		/// Gets an array of the items that have been added to the group file.
		/// </summary>
		public GroupFileItem[] Items 
		{
			get 
			{
				// The header blocks are read from disk only on first access. After Unload, the
				// next access reads them again.
				if(items == null)
					Load();

				return items;
			}
		} 

		// Instance

		private string filePath = "";
		private string directory = "";
		private DateTime date = DateTime.MinValue;
		private long size = 0;
		private long nextLockCheck = -1;
        private object fileLockObj = new object();

		/// <summary>
		/// Gets the size of the file, can return 0 if not loaded yet.
		/// </summary>
		public long Size
		{
			get { return size; }
		}

		/// <summary>
		/// Gets the date associated with the group file.
		/// </summary>
		public DateTime Date
		{
			get { return date; }
		}
		
		/// <summary>
		/// currentBlockOffset is the file offset of the header block that receives new entries.
		/// nextBlockIndex is the next free entry in that block, from 0 to 100; at 100 a new block
		/// is started. nextItemIndex is the next free slot in items.
		/// </summary>
		private long currentBlockOffset = 0;
		private int nextBlockIndex = 0;
		private int nextItemIndex = 0;

        /// <summary>
        /// Creates a new group file.
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="date"></param>
		public GroupFile( string directory, DateTime date )
		{
			// The file name comes from the date key, for example 2009_3_7.grp, so the single-path
			// constructor can get the date back from it.
			string fileName = GroupFile.GetHashKey( date ) + ".grp";

			this.directory = directory;
			this.date = date;
			filePath = Path.Combine( directory, fileName );
		}

		/// <summary>
		/// Gets a group file for the specified file path.
		/// </summary>
		public GroupFile( string filePath )
		{
			this.filePath = filePath;
			directory = Path.GetDirectoryName( filePath );
			// This throws if the file name is not three underscore-separated integers that form a
			// valid date.
			date = GetDateFromFilePath( filePath );
		}

		/// <summary>
		/// Gets the hash key for the group file (based on the date).
		/// </summary>
		/// <returns></returns>
		public string GetHashKey()
		{
			return GetHashKey( date );
		}

		
		/// <summary>
		/// Adds the message at the specified file path to the group file.  Will throw an exception if the message is not found.
		/// </summary>
		/// <param name="emailFilePath"></param>
		/// <param name="uid"></param>
		/// <param name="wait"></param>
		/// <returns></returns>
		public bool Add( string emailFilePath, uint uid, bool wait )
		{
			string headerText = "";
			int size;
		
			return AddMessage(emailFilePath, uid, wait, ref headerText, out size); 
		}

		/// <summary>
		/// Adds the message at the specified file path to the group file.  Will throw an exception if the message is not found.
		/// </summary>
		/// <param name="emailFilePath"></param>
		/// <param name="uid"></param>
		/// <param name="wait"></param>
		/// <df name="headerText">Allows the added message to contain an alternate header</df>
		/// <param name="size">Returns the size of the added message file</param>
		/// <returns></returns>
		public bool Add(string emailFilePath, uint uid, bool wait, ref string headerText, out int size)
		{
			return AddMessage(emailFilePath, uid, wait, ref headerText, out size);
		}

		/// <summary>
		/// Adds the message at the specified file path to the group file.  Will throw an exception if the message is not found.
		/// </summary>
		/// <param name="emailFilePath"></param>
		/// <param name="uid"></param>
		/// <param name="wait"></param>
		/// <df name="headerText">Allows the added message to contain an alternate header</df>
		/// <param name="size">Returns the size of the added message file</param>
		/// <returns></returns>
		private bool AddMessage(string emailFilePath, uint uid, bool wait, ref string headerText, out int size)
		{
			long startOffset, nextStartOffset;
			byte[] buffer = new byte[8192];
			size = 0;
			int bytesRead = 0;

			bool locked = false;
			try
			{
				// Lock the file
				if (wait)
					Monitor.Enter(fileLockObj);
				else
				{
					// After a failed non-waiting attempt, further non-waiting calls return false
					// for two seconds without trying the lock. Waiting callers are not affected.
					if (nextLockCheck != -1)
					{
						if (DateTime.UtcNow.Ticks < nextLockCheck)
							return false;
					}

					// don't wait, just exit if the file is locked
					if (!Monitor.TryEnter(fileLockObj))
					{
						nextLockCheck = DateTime.UtcNow.AddSeconds(2).Ticks;
						return false;
					}
				}

				// This records that the lock was taken, so the finally block releases it only when
				// this call owns it.
				locked = true;

				// Get the header items
				if (items == null)
					Load();

				try
				{
					using (BufferedStream sr = new BufferedStream(new FileStream(emailFilePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
					using (BinaryReader br = new BinaryReader(sr))
					using (BinaryWriter bw = new BinaryWriter(File.Open(this.filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)))
					{
						// An empty file resets the in-memory state, so AddHeaderItemAlreadyLocked
						// writes the first header block at offset 0.
						if (bw.BaseStream.Length == 0)
							this.Initialize();

						// Add the header item
						startOffset = this.AddHeaderItemAlreadyLocked(uid, bw);

						// Write the email
						bw.BaseStream.Seek(0, SeekOrigin.End);

						// Write the header if it's been included by the caller
						if (headerText.Length > 0)
						{
							// The caller's header replaces the message's own header. Here it is
							// written trimmed, followed by a blank line. Then the source is read
							// up to and including its first blank line, and the reader is moved to
							// just after it. The copy below then starts at the source body.
							byte[] content = Encoding.Default.GetBytes(headerText.Trim());
							bw.Write(content);
							
							// Add the blank line between header and body
							bw.Write(new char[] {'\r','\n','\r','\n'});

							string sLine = "";
							MessageLineFeeder lf = new MessageLineFeeder(br);
							while (lf.ReadLine(out sLine))
							{
								if (sLine.Trim().Length == 0)
									break;
							}

							// lf.FilePosition is used because the line feeder may have read ahead
							// past the blank line.
							br.BaseStream.Seek(lf.FilePosition, SeekOrigin.Begin);
						}

						// Optimize to use a byte [] buffer to write data directly instead of writing line by line
						bytesRead = br.Read(buffer, 0, buffer.Length);
						while (bytesRead > 0)
						{
							bw.Write(buffer, 0, bytesRead);

							bytesRead = br.Read(buffer, 0, buffer.Length);							
						}

						// Write the item end offset
						bw.Flush();
						bw.BaseStream.Seek(0, SeekOrigin.End);
						nextStartOffset = bw.BaseStream.Position;
					}
				}
				catch (FileNotFoundException)
				{
					throw new Exception(string.Format("Failed to add message to group file.  '{0}' does not exist.", emailFilePath));
				}

				// Append to items
				if (nextItemIndex >= items.Length)
					GrowItemsArray(100);

				// This is the number of bytes appended for this message, including any replaced
				// header. It is cast to int.
				size = (int)(nextStartOffset - startOffset);
				items[nextItemIndex++] = new GroupFileItem(uid, startOffset, nextStartOffset);

			}
			finally
			{
				if (locked)
					Monitor.Exit(fileLockObj);
			}

			return true;
        }

        /// <summary>
        /// Adds the specified message text to the group file.
        /// </summary>
        /// <param name="messageText"></param>
        /// <param name="uid"></param>
        public void AddFromText(ref string messageText, uint uid)
        {
            long startOffset, nextStartOffset;

            lock (fileLockObj)
            {
                // Get the header items
                if (this.items == null)
                    this.Load();

                // Add the header item
                startOffset = this.AddHeaderItem(uid);

                // Add the file
                using (StreamWriter sw = new StreamWriter(this.filePath, true, System.Text.Encoding.Default))
                {
                    sw.Write(messageText);
                }

                // Write the item end offset
                FileInfo fi = new FileInfo(filePath);
                // The end offset is the file length after the append, because the writer encodes
                // the text with the default code page.
                nextStartOffset = fi.Length;

                // Append to items
                if (nextItemIndex >= items.Length)
                    GrowItemsArray(100);

                items[nextItemIndex++] = new GroupFileItem(uid, startOffset, nextStartOffset);
            }
        }

		/// <summary>
		/// Adds messages to the group file based on the uids passed in to the method.
		/// </summary>
		/// <param name="srcGroupFile">The source group file</param>
		/// <param name="uids">An array of uids to add to this group file</param>
		public void AddForRewrite( GroupFile srcGroupFile, uint[] uids )
		{
            try
            {
                long startOffset, nextStartOffset;

                lock (fileLockObj)
                {
                    // Get the header items
                    if (this.items == null)
                        this.Load();


                    // A single writer is used for every uid, so header entries and bodies are
                    // written through the same handle. Each body is appended at the end by the
                    // source file.
                    using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
                    {
                        // Uids are copied in the order given. A uid missing from the source still
                        // gets a header entry, with an empty range.
                        foreach (uint uid in uids)
                        {

                            // Add the header item
                            startOffset = this.AddHeaderItemAlreadyLocked(uid, bw);

                            // The source takes its own lock and reads its file with read sharing,
                            // while this file is held open for writing.
                            srcGroupFile.AppendMessageRewrite(uid, bw);

                            // Write the item end offset
                            bw.Seek(0, SeekOrigin.End);
                            nextStartOffset = bw.BaseStream.Position;
                            // Append to items
                            if (nextItemIndex >= items.Length)
                                GrowItemsArray(100);

                            items[nextItemIndex++] = new GroupFileItem(uid, startOffset, nextStartOffset);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

		/// <summary>
		/// Adds the specified item to this group file from the given source group file.
		/// </summary>
		/// <param name="srcGroupFile"></param>
		/// <param name="srcUid"></param>
		/// <param name="uid"></param>
		public void Add(GroupFile srcGroupFile, uint srcUid, uint uid)
		{
            try
            {
                long startOffset, nextStartOffset;

                lock (fileLockObj)
                {				
                    
                    // Get the header items
                    if (this.items == null)
                        Load();

                    // Add the header item
                    startOffset = AddHeaderItem(uid);
                    // Add(GroupFile, ...) writes the header entry first through AddHeaderItem,
                    // then appends the body with a new writer. The entry's start offset is
                    // therefore the end of the file before the copy.
                    using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
                    {
                        // Add the file
                        srcGroupFile.AppendMessage(srcUid, bw);
                        // Write the item end offset
                        bw.Seek(0, SeekOrigin.End);
                        nextStartOffset = bw.BaseStream.Position;
                    }
                    // Append to items
                    if (nextItemIndex >= items.Length)
                        GrowItemsArray(100);

                    items[nextItemIndex++] = new GroupFileItem(uid, startOffset, nextStartOffset);
                }
            }
            catch (Exception)
            {
                throw;
            }
		}

        public void AppendMessageRewrite(uint uid, BinaryWriter bw)
        {
            byte[] buffer = new byte[8192];
            long bytesToRead = 0;

            GroupFileItem item = GetHeaderItem(uid);
            if (item == null)
                return;

            lock (fileLockObj)
            {
                bytesToRead = item.Size;

                try
                {
                    using (BinaryReader br = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        // This copies exactly item.Size bytes from the item's start. The copy
                        // stops early only if the source hits end of file.
                        br.BaseStream.Seek(item.startOffset, SeekOrigin.Begin);

                        bw.BaseStream.Seek(0, SeekOrigin.End);

                        bytesToRead = item.Size;
                        while (bytesToRead > 0)
                        {
                            int bytesRead = br.Read(buffer, 0, (int)Math.Min(bytesToRead, buffer.Length));
                            if (bytesRead == 0)
                                break;

                            bytesToRead -= bytesRead;

                            bw.Write(buffer, 0, bytesRead);
                        }

                    }
                }
                catch (Exception )
                {
                    throw;
                }
            }
        }

        public void AppendMessage(uint uid, BinaryWriter bw)
        {
            byte[] buffer = new byte[1024];
            byte[] bufferToWrite;

            long bytesToRead = 0;
            GroupFileItem item = GetHeaderItem(uid);
            if (item == null)
                return;

            lock (fileLockObj)
            {

                bytesToRead = item.Size;

                try
                {
                    using (BinaryReader br = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                    {
                        br.BaseStream.Seek(item.startOffset, SeekOrigin.Begin);

                        bw.BaseStream.Seek(0, SeekOrigin.End);

                        bytesToRead = item.Size;
                        while (bytesToRead > 0)
                        {
                            int bytesRead = br.Read(buffer, 0, (int)Math.Min(bytesToRead, buffer.Length));
                            if (bytesRead == 0)
                                break;

                            bytesToRead -= bytesRead;

                            // A short last read is copied into an array of exactly that length, so
                            // the whole array holds only message bytes.
                            if (bytesRead < buffer.Length)
                            {
                                bufferToWrite = new byte[bytesRead];
                                for (int i = 0; i < bufferToWrite.Length; i++)
                                    bufferToWrite[i] = buffer[i];
                            }
                            else
                                bufferToWrite = buffer;

                            bw.Write(bufferToWrite, 0, bufferToWrite.Length);
                        }

                    }
                }
                catch (Exception )
                {
                    throw;
                }
            }
        }
		
		/// <summary>
		/// Adds the messages to the specific group file from the iMail MailBox file object.  Caller should seek to the message position prior to the call.
		/// 
		/// The final From <> line of the message is not written to the file, since this is the start of the next message and can be ommitted.
		/// </summary>
		/// <param name="sr">The StreamReader of the iMail mailbox file.</param>
		/// <param name="uid">The uid of the message</param>
		/// <returns>The size (in bytes) of the message.</returns>
		public int AddFromIMailMBox(StreamReader sr, uint uid, string returnPathLine)
		{
			long startOffset, nextStartOffset;
			string line = "";
			int messageSize = 0;

			lock(fileLockObj)
			{
				// Get the header items
				if(items == null)
					Load();

				// Add the header item
				startOffset = AddHeaderItem(uid);

				// Add the file
				using(StreamWriter sw = new StreamWriter(filePath, true, Encoding.Default))
				{
					// Add the return-path line
					sw.WriteLine(returnPathLine);
					// The byte count adds 2 per line for the CRLF that WriteLine appends. It
					// counts characters, so it matches the byte length only when every character
					// encodes to one byte.
					messageSize += returnPathLine.Length + 2;
					
					line = sr.ReadLine();
					while(line != null)
					{
						// Quit when we find the next From tag
						if(line.StartsWith("From <"))
							break;

						sw.WriteLine(line);
						messageSize += line.Length + 2;
						line = sr.ReadLine();
					}
				}
			
				// Write the item end offset
				FileInfo fi = new FileInfo(filePath);
				nextStartOffset = fi.Length;

				// Append to items
				if(nextItemIndex >= items.Length)
					GrowItemsArray(100);

				items[nextItemIndex++] = new GroupFileItem(uid, startOffset, nextStartOffset);
			}
			return messageSize;
		}

		
		/// <summary>
		/// Adds a new header item to the group file.
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public long AddHeaderItem( uint uid )
		{
			long startOffset;
			long nextHeaderOffset;
				
			lock(fileLockObj)
			{
				// Seek to the proper position for the next header
				if(nextBlockIndex >= 100)
					StartNewBlock();

				// Get the seek position
				nextHeaderOffset = currentBlockOffset + (nextBlockIndex * 12);

				// Write the header item
				using(BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
				{
					// Initialize if new file
					if(bw.BaseStream.Length == 0)
					{
						this.Initialize();
						// A new file is reset and its first header goes at offset 0. The
						// items.Length check below then writes the first block there.
						nextHeaderOffset = 0;
					}

					// If the items array hasn't been initialized yet then start it
					if(items.Length == 0)
						StartNewBlock(bw);

					// The start offset is taken after any block is written, so it falls past the
					// header block.
					startOffset = bw.Seek(0, SeekOrigin.End);
					bw.Seek((int)nextHeaderOffset, SeekOrigin.Begin);
					bw.Write(uid);
					bw.Write(startOffset);
				}
				// nextBlockIndex advances only after a successful write. When it reaches 100, the
				// next add starts a new block first.
				nextBlockIndex++;
			}
			return startOffset;
		}

		/// <summary>
		/// Unlike AddHeaderItem, this uses the caller's writer and takes no lock. The caller must
		/// hold fileLockObj and have items loaded.
		/// </summary>
		public long AddHeaderItemAlreadyLocked(uint uid, BinaryWriter bw)
		{
			// Seek to the proper position for the next header
			if(nextBlockIndex >= 100)
				StartNewBlock(bw);

			// Get the seek position
			long nextHeaderOffset = currentBlockOffset + (nextBlockIndex * 12);

			// If the items array hasn't been initialized yet then start it
			if(items.Length == 0)
				StartNewBlock(bw);

			long startOffset = bw.Seek(0, SeekOrigin.End);
			bw.Seek((int)nextHeaderOffset, SeekOrigin.Begin);
			bw.Write(uid);
			bw.Write(startOffset);
			
			nextBlockIndex++;

			return startOffset;
		}

		/// <summary>
		/// Rewrites the group file to only contain the uids specified.
		/// </summary>
		/// <param name="uidsToKeep"></param>
		public void Rewrite(uint[] uidsToKeep)
		{
			lock(fileLockObj)
			{
				// Make sure we're loaded
				if(this.items == null)
					this.Load();

				// Keeping no uids deletes the file outright and clears the in-memory state.
				if(uidsToKeep.Length == 0)
				{
					File.Delete(filePath);
					Unload();
					return;
				}

				// Create a new file next to the existing file
				string tempFilePath = filePath.Replace(".grp", ".grptemp");

				if(File.Exists(tempFilePath))
					File.Delete(tempFilePath);
				
				GroupFile rewrittenGroupFile = new GroupFile(tempFilePath);
				try
				{
					List<uint> lstUidsToKeep = new List<uint>();
					bool found = false;

					// Items are scanned from last to first, so the rewritten file holds the kept
					// messages in reverse of their current order. Entries with a start offset of 0
					// are skipped.
					for(int i=items.Length-1; i>=0; i--)
					{
						// Find the uid in the list of uids to keep
						if(items[i] != null && items[i].startOffset != 0)
						{
							found = false;
							for(int j=0; j<uidsToKeep.Length; j++)
							{
								if(items[i].uid == uidsToKeep[j])
								{
									found = true;
									break;
								}
							}
						
							if(!found)
								continue;

							// Add the message to the new file
							lstUidsToKeep.Add(items[i].uid);
						}
					}

					if(lstUidsToKeep.Count == 0)
					{
						File.Delete(filePath);
						Unload();
						return;
					}

					// The kept messages are copied into a temporary .grptemp file beside the
					// original. The original is only replaced after the copy finishes.
					rewrittenGroupFile.AddForRewrite(this, lstUidsToKeep.ToArray());

					// Delete backup
					string backupFilePath = filePath.Replace(".grp", ".grpold");
					if(File.Exists(backupFilePath))
						File.Delete(backupFilePath);

                    // Change file names
					File.Move(filePath, backupFilePath);
					File.Move(tempFilePath, filePath);
					File.Delete(backupFilePath);

					// Unload everything
					Unload();
				}
				catch (Exception ex)
				{
					// On failure the temporary file is removed, the original stays as it was, and
					// the exception is rethrown.
					File.Delete(tempFilePath);

					throw ex;
				}
			}
		}

		private void Load()
		{
			long nextBlockOffset;

			try
			{
				lock(fileLockObj)
				{
					// Check if already loaded (it may have been loaded before we got the lock)
					if (this.items != null)
						return;

                    // A missing file is not an error. It loads as an empty group file, and the
                    // first add creates it.
                    if (!File.Exists(this.filePath))
                    {
                        Initialize();
                        return;
                    }

					// Open for read
					using(BinaryReader br = new BinaryReader(File.OpenRead(this.filePath)))
					{
						// Load the items -- keep going for each group of 100 items
						this.items = new GroupFileItem[100];
                        while (true)
						{
							nextBlockOffset = this.ReadHeaderBlock(br);

							// The walk stops when a block has no successor. It also stops on a
							// link that does not move forward, which prevents endless loops on a
							// bad pointer.
							if (nextBlockOffset == 0 || currentBlockOffset >= nextBlockOffset)
								break;

							currentBlockOffset = nextBlockOffset;
						}
					}
				}
			}
			catch (Exception)
			{
                // Any read failure leaves items unloaded, so a later access retries, and reports
                // the file as corrupt.
                items = null;
                throw new GroupFileCorruptException(filePath);
			}
		}

		private long ReadHeaderBlock(BinaryReader br)
		{
			uint uid, nextUid;
			long startOffset, nextStartOffset;
			long nextTempOffset;

			// Seek to the block
			br.BaseStream.Seek(this.currentBlockOffset, SeekOrigin.Begin);
			nextUid = br.ReadUInt32();
			nextStartOffset = br.ReadInt64();

            // If the offset is 0...
            // ...that means this header block isn't used, so quit
            if (nextStartOffset == 0)
                return 0;
			
			// Read the header items
            for (int i = 0; i < 99; i++)
			{
				uid = nextUid;
				startOffset = nextStartOffset;
				
				nextUid = br.ReadUInt32();
				nextStartOffset = br.ReadInt64();

				// There's another block start for the next message
				if (nextStartOffset > 0)
				{
					this.items[this.nextItemIndex++] = new GroupFileItem(uid, startOffset, nextStartOffset);
					if (this.nextItemIndex >= this.items.Length)
						this.GrowItemsArray(100);

					// The following entry is in use, so the next free slot is at least two past i.
					this.nextBlockIndex = i + 2;
				}
				else
				{
                    // The next entry is empty, so this is the last item. It ends at the end of the
                    // file and no further block is read.
                    br.BaseStream.Seek(0, SeekOrigin.End);
					this.items[this.nextItemIndex++] = new GroupFileItem(uid, startOffset, br.BaseStream.Position);
					if (this.nextItemIndex >= this.items.Length)
						this.GrowItemsArray(100);

					this.nextBlockIndex = i + 1;

					// We're at the end of the file and EOF -- the next header offset should be 0
                    return 0;
				}
			}

            // Read block to get the next block offset
            nextTempOffset = br.ReadInt64();
            if (nextTempOffset == 0)
            {
                br.BaseStream.Seek(0, SeekOrigin.End);
                this.items[this.nextItemIndex++] = new GroupFileItem(nextUid, nextStartOffset, br.BaseStream.Position);
            }
            else
                this.items[this.nextItemIndex++] = new GroupFileItem(nextUid, nextStartOffset, nextTempOffset);

			if (this.nextItemIndex >= this.items.Length)
				this.GrowItemsArray(100);

			return nextTempOffset;
		}
		
		private void Unload()
		{
			this.items = null;
			this.size = 0;
			this.currentBlockOffset = 0;
			this.nextItemIndex = 0;
			this.nextBlockIndex = 0;
		}

		/// <summary>
		/// Initialize the instances variables
		/// </summary>
		private void Initialize()
		{
			this.items = new GroupFileItem[0];
			this.size = 0;
			this.currentBlockOffset = 0;
			this.nextBlockIndex = 0;
			this.nextItemIndex = 0;
		}

		/// <summary>
		/// Changes the uid for the specified item.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="newUid"></param>
		public bool ChangeUid(int index, uint newUid)
		{
			lock(fileLockObj)
			{
				if (index >= Items.Length)
					return false;

				GroupFileItem item = Items[index];
				if (item == null)
					return false;
				
				long blockOffset = 0;
				long headerOffset = 0;

				try
				{
					// Seek to the block
					using(BinaryReader br = new BinaryReader(File.OpenRead(this.filePath)))
					{
						// Index 234, for example, is block 2, entry 34. Each hop skips the 1200
						// bytes of entries, reads the link and jumps to it. The first 4 bytes of
						// the entry at 34 × 12 = 408 are the uid.
						int block = index / 100;
						int blockIndex = index % 100;

						for (int i = 0; i < block; i++)
						{
							br.BaseStream.Seek(1200, SeekOrigin.Current);
							blockOffset = br.ReadInt64();
							br.BaseStream.Seek(blockOffset, SeekOrigin.Begin);
						}

						br.BaseStream.Seek((blockIndex * 12), SeekOrigin.Current);
						headerOffset = br.BaseStream.Position;
					}

					// Only the 4-byte uid is overwritten. The start offset and the message bytes
					// stay as they are.
					using(BinaryWriter bw = new BinaryWriter(File.OpenWrite(this.filePath)))
					{
						bw.BaseStream.Seek(headerOffset, SeekOrigin.Begin);
						bw.Write(newUid);
					}
					item.uid = newUid;

				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Retrieves the group file header item for the specified uid.
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public GroupFileItem GetHeaderItem(uint uid)
		{
			lock(fileLockObj)
			{
				if(items == null)
					Load();

				// This returns the first match. With duplicate uids, later items are never found
				// by uid.
				for(int i=0; i<items.Length; i++)
				{
					if(items[i] != null && items[i].uid == uid)
						return items[i];
				}			
			}
			return null;
		}

		private void GrowItemsArray(int growthSize)
		{
			GroupFileItem[] newItems = new GroupFileItem[items.Length + growthSize];
			for (int i = 0; i < items.Length; i++)
				newItems[i] = items[i];

			items = newItems;
		}

		/// <summary>
		/// Creates a new block.
		/// </summary>
		private void StartNewBlock()
		{
			using (BinaryWriter bw = new BinaryWriter(File.Open(this.filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)))
			{
				StartNewBlock(bw);
			}
		}

		/// <summary>
		/// Creates a new block use the passed in bw file handle.
		/// </summary>
		/// <param name="bw"></param>
		private void StartNewBlock(BinaryWriter bw)
		{
			bw.Seek(0, SeekOrigin.End);
			long newBlockOffset = bw.BaseStream.Position;
			// The new block's 100 entries and its link are written as zeros, which mark them
			// empty. The previous block's link at offset 1200 is then pointed at the new block.
			nextBlockIndex = 0;
			
			// Write uid = 0 and start = 0 for 100 items
			for (int i = 0; i < 100; i++)
			{
				bw.Write((uint)0);
				bw.Write((long)0);
			}

			// Write the next block indicator
			bw.Write((long)0);

			// Write the address for the new block into the current block's next block indicator
			bw.Seek((int)currentBlockOffset + 1200, SeekOrigin.Begin);
			bw.Write((long)newBlockOffset);
			currentBlockOffset = newBlockOffset;
		}

		/// <summary>
		/// Returns the date for a given file path
		/// </summary>
		/// <param name="filePath"></param>
		/// <returns></returns>
		private DateTime GetDateFromFilePath(string filePath)
		{
			int year, month, day;
			string fileName = Path.GetFileNameWithoutExtension(filePath);
			string[] dateParts = fileName.Split('_');
			year = Convert.ToInt32(dateParts[0]);
			month = Convert.ToInt32(dateParts[1]);
			day = Convert.ToInt32(dateParts[2]);
			
			return new DateTime(year, month, day);
		}

		/// <summary>
		/// Allows a caller to read the messages contents after all header processing.
		/// </summary>
		/// <param name="startPosition">The file position to start feeding from</param>
		/// <param name="endPosition">The file postiion to end feeding at</param>
		/// <param name="messageFeeder">The object reading the lines</param>
		public void FeedMessage(long startPosition, long endPosition, MessageLineFeederDelegate messageFeeder)
		{
			string line;

			lock(fileLockObj)
			{
                using(BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
				{
					// Positions are cast to int, so the offsets read here must fit in an int.
					MessageLineFeeder lf = new MessageLineFeeder(br, (int)startPosition, (int)endPosition);
					while(lf.ReadLine(out line))
					{
						// Remove the end line characters and allow
						// the receiving method to remove the leading spaces
						line = line.TrimEnd( trimChars );
					
						// Give the line to the feeder object
						messageFeeder(ref line);
					}
				}
			}
		}

		/// <summary>
		/// Allows a caller to read only the message header and lines of a message contents after all header processing
		/// </summary>
		/// <param name="messageBoundary">The file boundaries of the item</param>
		/// <param name="bodyLinesRequested">The lines following the header</param>
		/// <param name="messageFeeder">The object reading the lines</param>
		public void FeedMessageHeaderAndLines( GroupFileItem messageBoundary, int bodyLinesRequested, MessageLineFeederDelegate messageFeeder )
		{
			string line;
			bool bodyBegan = false;
			int bodyLinesCount = 0;

			lock(fileLockObj)
			{
                using(BinaryReader br = new BinaryReader(File.OpenRead(this.filePath)))
				{
					MessageLineFeeder lf = new MessageLineFeeder(br, (int)messageBoundary.startOffset, (int)messageBoundary.endOffset);
					while(lf.ReadLine(out line))
					{
						// Remove the end line characters and allow
						// the receiving method to remove the leading spaces
						line = line.TrimEnd( trimChars );

						// Make sure we're not past the lines requested for the body
						if (bodyBegan)
						{
							bodyLinesCount++;
							if (bodyLinesCount > bodyLinesRequested)
								break;
						}

						// See if we're starting the body
						if (line.Trim().Length == 0)
							bodyBegan = true;
					
						// Give the line to the feeder object
						messageFeeder(ref line);
					}
				}
			}

			// No lines were read at all or for some reason the header didn't end
			if (!bodyBegan)
			{
				line = "";
				messageFeeder(ref line);
			}
		}

		/// <summary>
		/// Allows a caller to read the messages contents after all header processing
		/// </summary>
		/// <param name="startPosition">The file position to start feeding from</param>
		/// <param name="endPosition">The file postiion to end feeding at</param>
		/// <param name="messageFeeder">The object reading the lines</param>
		public void FeedMessage(long startPosition, long endPosition, MessageByteFeederDelegate messageFeeder)
		{
			byte[] buffer = new byte[4096];
			byte[] buffer2;
			long seekPosition = startPosition;
			int bytesRead = 0;
			int maxBytesToRead = 0;

			lock(fileLockObj)
			{
				using(Stream s = new BufferedStream(File.OpenRead(this.filePath)))
				using(BinaryReader br = new BinaryReader(s, Encoding.Default))
				{					
					br.BaseStream.Seek(startPosition, SeekOrigin.Begin);

					// Each read is capped by the remaining range, so reading stops at endPosition
					// even when more bytes follow in the file.
					maxBytesToRead = (int)Math.Min(endPosition - seekPosition, buffer.Length);
					bytesRead = br.Read(buffer, 0, maxBytesToRead);
					
					while (bytesRead > 0)
					{
						seekPosition = br.BaseStream.Position;

						// A short chunk is copied into an array of exact length, so the delegate
						// can use the array length as the byte count.
						if (bytesRead < buffer.Length)
						{
							buffer2 = new byte[bytesRead];
							for (int i = 0; i < buffer2.Length; i++)
								buffer2[i] = buffer[i];
						}
						else
							buffer2 = buffer;

						// Give the line to the feeder object
						messageFeeder(buffer2);

						maxBytesToRead = (int)Math.Min(endPosition - seekPosition, buffer.Length);
						bytesRead = br.Read(buffer, 0, maxBytesToRead);
					}
				}
			}
		}

		/// <summary>
		/// Returns the RFC 2822 syntax of a message's header.
		/// </summary>
		/// <param name="messageBoundary"></param>
        /// <returns></returns>
        public RFC2822Header LoadHeader(GroupFileItem messageBoundary)
        {
            string line;
			StringBuilder sb = new StringBuilder();

			lock(fileLockObj)
			{
                using (Stream s = new BufferedStream(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.Read)))
                using (StreamReader sr = new StreamReader(s, Encoding.Default))
				{
					sr.BaseStream.Seek(messageBoundary.startOffset, SeekOrigin.Begin);
					line = sr.ReadLine();

					// Reading stops at the first empty line or at the end of the file. A final
					// CRLF is added so the text ends with the header terminator.
					while(line != "" && line != null)
					{
						sb.AppendFormat("{0}\r\n", line);
						line = sr.ReadLine();
					}
					sb.Append("\r\n");
				}
			}
            return new RFC2822Header( sb.ToString() );
        }

		/// <summary>
		/// Gets the text of the file between the boundaries specified
		/// </summary>
		/// <param name="messageBoundary"></param>
		/// <param name="text"></param>
		public void GetText(GroupFileItem messageBoundary, ref string text)
		{
			StringBuilder sb = new StringBuilder((int)messageBoundary.Size + 50);
			string line;

			lock(fileLockObj)
			{
                using (BinaryReader br = new BinaryReader(File.OpenRead(this.filePath)))
				{
					MessageLineFeeder lf = new MessageLineFeeder(br, (int)messageBoundary.startOffset, (int)messageBoundary.endOffset);
					while ( lf.ReadLine( out line ) )
                        sb.Append(line);
                }
			}
			text = sb.ToString();
		}

		/// <summary>
		/// Returns a MimePart object which represents the most outer part of the opened group file item
		/// </summary>
		/// <param name="fileItem"></param>
		/// <returns></returns>
        public MimePart GetParts(GroupFileItem fileItem)
        {
            MimePart returnPart = null;

            lock(fileLockObj)
            {
                using(BinaryReader br = new BinaryReader(new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.None)))
                {
                    MessageLineFeeder lf = new MessageLineFeeder(br, (int)fileItem.startOffset, (int)fileItem.endOffset);
                    MimeParser parser = new MimeParser();

                    returnPart = parser.Parse(lf); ;
                }
            }

            return returnPart;
        }

		/// <summary>
		/// Reads the mime part until it has read the requested amount of bytes
		/// </summary>
		/// <param name="partFeeder"></param>
		/// <param name="startByte"></param>
		/// <param name="readCount"></param>
		public void FeedMessagePart(MessageByteFeederDelegate partFeeder, int startByte, int readCount)
		{
			byte[] buffer = null;
			int totalRead = 0;

			lock(fileLockObj)
			{
				// A one-byte encoding, so PeekChar reads any byte of the message (Mono's UTF-8 default throws on some).
				using(BinaryReader sr = new BinaryReader(File.OpenRead(this.filePath), Encoding.GetEncoding(28591)))
				{
					sr.BaseStream.Seek(startByte, SeekOrigin.Begin);
		
					while(sr.PeekChar() != -1)
					{
						// Bytes are fed in 200-byte chunks, and the last chunk is only the
						// remainder. For example, readCount 450 gives 200, 200 and then 50.
						// Feeding also stops early at the end of the file.
						if (totalRead + 200 < readCount)
						{
							buffer = sr.ReadBytes(200);
							partFeeder(buffer);
							totalRead += 200;
						}
						else
						{
							buffer = sr.ReadBytes(readCount - totalRead);
							partFeeder(buffer);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the mime part according to its given body start and line count.
		/// </summary>
		/// <param name="partFeeder"></param>
		/// <param name="messagePart"></param>
		public void FeedMessagePart(MessageLineFeederDelegate partFeeder, MimePart messagePart)
		{
			string line;
			int i;

			lock(fileLockObj)
			{
                using(Stream s = new BufferedStream(File.OpenRead(this.filePath)))
                using(StreamReader sr = new StreamReader(s, Encoding.Default))
				{
					s.Seek((long)messagePart.BodyStartFilePosition, SeekOrigin.Begin);

					// Exactly BodyLineCount lines are fed. At the end of the file, ReadLine
					// returns null and null is passed on.
					for(i=0; i<messagePart.BodyLineCount; i++)
					{
						line = sr.ReadLine();
						partFeeder(ref line);
					}
				}
			}
		}

		/// <summary>
		/// Extracts the specified mime part from the containing group file.
		/// </summary>
		/// <param name="messagePart"></param>
		/// <returns></returns>
		public string ExtractPart(MimePart messagePart)
		{
			StringBuilder sb = new StringBuilder();
			int i;

			lock(fileLockObj)
			{
                using(Stream s = new BufferedStream(File.OpenRead(this.filePath)))
                using(StreamReader sr = new StreamReader(s, Encoding.Default))
				{
					s.Seek((long)messagePart.BodyStartFilePosition, SeekOrigin.Begin);

					for(i=0; i<messagePart.BodyLineCount; i++)
						sb.AppendFormat("{0}\r\n", sr.ReadLine());
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Checks if the mime part contains the given matchString.  SearchString is case-insensitive.
		/// </summary>
		/// <param name="mimePart"></param>
		/// <param name="matchStr"></param>
		/// <returns></returns>
		public bool Contains(MimePart mimePart, string matchStr)
		{
			lock(fileLockObj)
			{
				// Optimization: Only searching for text, so just read raw text now
				if (mimePart.Header.ContentType.ToLowerInvariant() == "text")
				{
					using (StreamReader sr = new StreamReader(this.filePath, Encoding.Default))
					{
						sr.BaseStream.Seek((long)mimePart.BodyStartFilePosition, SeekOrigin.Begin);

                        // Text bodies of fewer than 5000 lines are searched as one string. Longer
                        // ones are read line by line, and the search stops after BodyLineCount
                        // lines.
                        if (mimePart.BodyLineCount < 5000)  //consider .Net string manipulation to be faster when examining 5,000 or less lines
                        {
                            return mimePart.GetSearchableText(sr).ContainsInvariant(matchStr);
                        }
                        else
                        {
                            int i = 0;
                            string sLine = sr.ReadLine();
                            while (sLine != null && i++ < mimePart.BodyLineCount)
                            {
                                if (sLine.ContainsInvariant(matchStr))
                                    return true;
                                sLine = sr.ReadLine();
                            }
                        }
					}
				}

				// Now go and search for the sub items
				if (mimePart.Header.ContentType.ToLowerInvariant() == "multipart")
				{
					for (int i = 0; i < mimePart.Parts.Count; i++)
						if (this.Contains(mimePart.Parts[i], matchStr))
							return true;
				}
			}
			return false;
		}

		
		private static char[] trimChars = new char[] {'\r', '\n'};
		
		/// <summary>
		/// The key is year, month and day joined by underscores with no zero padding, so 7 March
		/// 2009 gives "2009_3_7". GetDateFromFilePath splits the file name on '_' to reverse this,
		/// so the two must change together.
		/// </summary>
		private const string fmtHashKey = "{0}_{1}_{2}";
		/// <summary>
		/// This caches one key string per calendar day, keyed by date.Date, so each day's string is
		/// built once. 3650 is only the starting capacity; the table grows beyond it.
		/// </summary>
		private static Hashtable htHashKeys = new Hashtable(3650);  // Dates from 1/1/2000 to 1/1/2010
		
		/// <summary>
		/// Gets the hash key associated with a specified date
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		public static string GetHashKey(DateTime date)
		{
			object o = htHashKeys[date.Date];
			if(o == null)
			{
				o = string.Format(fmtHashKey, date.Year, date.Month, date.Day);
                // Reads above take no lock; only the insert does. If two callers miss at once,
                // both build the same string and the last write wins.
                lock(htHashKeys.SyncRoot)
				    htHashKeys[date.Date] = o;
			}
			return (string)o;
		}
	}
}
