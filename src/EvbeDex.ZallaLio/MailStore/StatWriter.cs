/*
 * Records hourly mail traffic into one binary .stat file per month, keeping the current hour's
 * totals in a StatData and rewriting them after every message call. Each file starts with a header
 * that lists stat types and their block offsets, and each block holds one 8-byte counter per hour
 * of each day; GetFilePosition turns a day, hour and type into a byte offset. The Message methods
 * reset the totals when the hour changes, then WriteReceived or WriteSent add any missing blocks
 * through AddStatItem and overwrite the slots. Read loads each file's own header, so it can read
 * any month.
 */
using System;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// StatWriter writes to the .stat files that hold
	/// hourly traffic statistics
	/// </summary>
	public class StatWriter
	{
		/// <summary>
		/// Running totals for the hour in lastWriteDate. They are written whole each time, so a
		/// file slot always holds the latest total, not an increment.
		/// </summary>
		private StatData traffic                    = null;
		/// <summary>
		/// The hour the totals belong to; it changes only when one of the Message methods resets
		/// the totals.
		/// </summary>
		private DateTime lastWriteDate              = DateTime.Now;
		private string directory                    = "";
		/// <summary>
		/// Serializes header changes and counter writes to the stat file between threads that use
		/// this writer.
		/// </summary>
		private object statLockObj                  = new object();
		/// <summary>
		/// Layout of the current month's file. CreateNewStatFile replaces it, AddStatItem extends
		/// it, and every write position is taken from it.
		/// </summary>
		private StatHeader currentHeader            = new StatHeader();
		private StatisticDataType[] defaultTypes    = new StatisticDataType[]{StatisticDataType.BytesReceived, StatisticDataType.BytesSent, StatisticDataType.MessagesReceived, StatisticDataType.MessagesSent};

		public StatWriter(string directory)
		{
			if(!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			// GetFilePath joins the directory and the file name with no separator, so a trailing
			// backslash is added here.
			this.directory = directory.EndsWith("\\") ? directory : directory + "\\";

			string statPath = GetFilePath(DateTime.Now);

			//If the stat file for the month doesn't exist, create
			//it and return.  We're already to go to write stats
			if(!File.Exists(statPath))
			{
				// The new file has a header but no blocks; the first write adds them through
				// AddStatItem.
				CreateNewStatFile(statPath);				
				traffic = new StatData();
				return;
			}
			
			// Loaded here so later writes find the existing blocks instead of adding new ones.
			currentHeader = LoadHeader(statPath);

			//initialize our traffic so we can increment
			//incoming messages, instead of writing each message
			//to a new traffic object and adding the two to the
			//then writing the file
			traffic = Read(lastWriteDate);
		}

		//1-31  Days
		//0-23  Hours

		public StatData Traffic{get{return traffic;}}
	
		/// <summary>
		/// Adds one message of the given size. The check compares hour, day, month and year, so a
		/// call at 15:00 after a reset at 14:59 clears the totals before adding; the new totals are
		/// then written to the file.
		/// </summary>
		public void MessageReceived(int size)
		{
			//If we're in a new hour, Reset traffic so next read over
			//will make a new traffic object with 0 bytes.
			
			if(lastWriteDate.Hour != DateTime.Now.Hour || lastWriteDate.Day != DateTime.Now.Day || lastWriteDate.Month != DateTime.Now.Month || lastWriteDate.Year != DateTime.Now.Year)
			{
				traffic.Reset();
				lastWriteDate = DateTime.Now;
			}

			traffic.bytesReceived    += size;
			traffic.messagesReceived += 1;
			WriteReceived();
		}

		/// <summary>
		/// Same as MessageReceived, but adds a batch of messages and their byte total in one write.
		/// </summary>
		public void MessagesReceived(long bytesReceived, int messagesReceived)
		{
			//If we're in a new hour, Reset traffic so next read over
			//will make a new traffic object with 0 bytes.
			
			if(lastWriteDate.Hour != DateTime.Now.Hour || lastWriteDate.Day != DateTime.Now.Day || lastWriteDate.Month != DateTime.Now.Month || lastWriteDate.Year != DateTime.Now.Year)
			{
				traffic.Reset();
				lastWriteDate = DateTime.Now;
			}

			traffic.bytesReceived    += bytesReceived;
			traffic.messagesReceived += messagesReceived;
			WriteReceived();
		}

		/// <summary>
		/// Sent counterpart of MessageReceived; the hour check resets all four counters, the
		/// received ones included.
		/// </summary>
		public void MessageSent(int size)
		{
			//If we're in a new hour, Reset traffic so next read over
			//will make a new traffic object with 0 bytes.
			if(lastWriteDate.Hour != DateTime.Now.Hour || lastWriteDate.Day != DateTime.Now.Day || lastWriteDate.Month != DateTime.Now.Month || lastWriteDate.Year != DateTime.Now.Year)
			{
				traffic.Reset();
				lastWriteDate = DateTime.Now;
			}

			traffic.bytesSent    += size;
			traffic.messagesSent += 1;
            
			WriteSent();
		}

		public void MessagesSent(long bytesSent, int messagesSent)
		{
			//If we're in a new hour, Reset traffic so next read over
			//will make a new traffic object with 0 bytes.
			if(lastWriteDate.Hour != DateTime.Now.Hour || lastWriteDate.Day != DateTime.Now.Day || lastWriteDate.Month != DateTime.Now.Month || lastWriteDate.Year != DateTime.Now.Year)
			{
				traffic.Reset();
				lastWriteDate = DateTime.Now;
			}

            traffic.bytesSent += bytesSent;
			traffic.messagesSent += messagesSent;

			WriteSent();
		}

		/// <summary>
		/// Fills every hour of one fixed test month with set values: 1000 bytes in, 500 bytes out,
		/// the day number as messages in and 29 minus the day as messages out.
		/// </summary>
		public void WriteTest()
		{
			DateTime date = DateTime.Parse("2/1/2003 00:03");
			string statPath = GetFilePath(date);
			int position = 0;

			if(!File.Exists(statPath))
			{
				if(!CreateNewStatFile(statPath))
					throw new Exception("Failed to create stat file '" + statPath + "'");
			}

			BinaryWriter br = null;
			FileStream fs = null;
			
			try
			{
				fs = File.OpenWrite(statPath);
				br = new BinaryWriter(fs);

				// AddHours steps one hour at a time, so the loop ends at the first hour of the
				// next month.
				while(date.Month == 2)
				{
					position = GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesReceived);
					br.Seek(position, 0);
					br.Write(1000L);

					position = GetFilePosition(date.Day, date.Hour, StatisticDataType.BytesSent);
					br.Seek(position, 0);
					br.Write(500L);
                
					position = GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesReceived);
					br.Seek(position, 0);
					br.Write((long)date.Day);

					position = GetFilePosition(date.Day, date.Hour, StatisticDataType.MessagesSent);
					br.Seek(position, 0);
					br.Write((long)(29 - date.Day));

                    date = date.AddHours(1);
				}
			}
			finally
			{
                if(br != null)
                    br.Close();
                else if(fs != null)
				    fs.Close();
			}


		}

		/// <summary>
		/// Does nothing if the current header already lists the type or if this month's file does
		/// not exist. Otherwise it zero-fills a new block at the end and rewrites the header.
		/// </summary>
		public void AddStatItem(StatisticDataType statType)
		{
			foreach(StatItem item in currentHeader.Items)
			{
				if(item.Type == statType)
					return;
			}

			string statPath;

			BinaryWriter bw = null;
			FileStream fs = null;
			
			int offset = 0;
			int size = 0;

			lock(statLockObj)
			{
				try
				{
					statPath = GetFilePath(DateTime.Now);

					if(File.Exists(statPath))
					{
						fs = File.Open(statPath, System.IO.FileMode.Open);
						bw = new BinaryWriter(fs);
						// Blocks sit end to end after the header: with one block already at 602,
						// the next starts at 602 + 5952 = 6554.
						offset = currentHeader.GetNextBlockStart();
						size = StatHeader.GetBlockSize(statType);

						bw.Seek(offset, 0);
						for(int i=0; i < size; i++)
							bw.Write((byte)0);

						currentHeader.AddItem(statType);
						// StatHeader.Write seeks to the start itself, so the updated header
						// overwrites the old one.
						currentHeader.Write(bw);
					}

				}
				finally
				{
                    if(bw != null)
                        bw.Close();
                    else if(fs != null)
					    fs.Close();
				}
			}
		}

		/// <summary>
		/// Writes the received totals to this hour's slots. If the bytes-received block is missing,
		/// both received blocks are added and the positions are looked up again.
		/// </summary>
		private void WriteReceived()
		{
			DateTime writeTime = DateTime.Now;
			string statPath = GetFilePath(writeTime);

			int bytesReceived    = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.BytesReceived);
			int messagesReceived = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.MessagesReceived);

			BinaryWriter bw = null;
			FileStream fs = null;

			if(bytesReceived == -1)
            {
				AddStatItem(StatisticDataType.BytesReceived);
                AddStatItem(StatisticDataType.MessagesReceived);
				bytesReceived = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.BytesReceived);
                messagesReceived = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.MessagesReceived);
            }

			lock(statLockObj)
			{
				if(!File.Exists(statPath))
				{
					if(!CreateNewStatFile(statPath))
						throw new Exception("Failed to create stat file '" + statPath + "'");
				}

				try
				{
					// File.OpenWrite does not truncate, so only the two 8-byte slots written below
					// change and every other hour keeps its value.
					fs = File.OpenWrite(statPath);
					bw = new BinaryWriter(fs);

					bw.Seek(bytesReceived, 0);
					bw.Write(traffic.bytesReceived);
					bw.Seek(messagesReceived, 0);
					bw.Write(traffic.messagesReceived);
				}
				finally
				{
                    if(bw != null)
                        bw.Close();
                    else if(fs != null)
					    fs.Close();
				}
			}
		}
		
		/// <summary>
		/// Sent counterpart of WriteReceived, using the BytesSent and MessagesSent blocks.
		/// </summary>
		private void WriteSent()
		{
			DateTime writeTime = DateTime.Now;
			string statPath = GetFilePath(writeTime);

			int bytesSent    = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.BytesSent);
			int messagesSent = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.MessagesSent);
			
			FileStream fs = null;
			BinaryWriter bw = null;

			if(bytesSent == -1)
			{
				AddStatItem(StatisticDataType.BytesSent);
                AddStatItem(StatisticDataType.MessagesSent);
                bytesSent = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.BytesSent);
                messagesSent = GetFilePosition(writeTime.Day, writeTime.Hour, StatisticDataType.MessagesSent);
            }

			lock(statLockObj)
			{
				if(!File.Exists(statPath))
				{
					if(!CreateNewStatFile(statPath))
						throw new Exception("Failed to create stat file '" + statPath + "'");
				}

				try
				{
				
					fs = File.OpenWrite(statPath);
					bw = new BinaryWriter(fs);

					bw.Seek(bytesSent, 0);
					bw.Write(traffic.bytesSent);
					bw.Seek(messagesSent, 0);
					bw.Write(traffic.messagesSent);
				}
				finally
				{
                    if(bw != null)
                        bw.Close();
                    else if(fs != null)
					    fs.Close();
				}
			}
		}
		
		/// <summary>
		/// Returns zeros for a future date or for a month with no file. Otherwise it reads that
		/// file's own header, so months with a different block order still resolve, and a type with
		/// no block (position -1) stays zero.
		/// </summary>
		public StatData Read(DateTime date)
		{
			StatData retVal = new StatData();
			string statPath = GetFilePath(date);
			int position = 0;

			if(date > DateTime.Now)
				return retVal;

			if(!File.Exists(statPath))
				return retVal;

			StatHeader header = LoadHeader(statPath);

			position = GetFilePosition(header, date.Day, date.Hour, StatisticDataType.BytesReceived);
			if(position > 0)
				retVal.bytesReceived = Read(position, statPath);

			position = GetFilePosition(header, date.Day, date.Hour, StatisticDataType.BytesSent);
			if(position > 0)
				retVal.bytesSent = Read(position, statPath);

			position = GetFilePosition(header, date.Day, date.Hour, StatisticDataType.MessagesReceived);
			if(position > 0)
				retVal.messagesReceived = Read(position, statPath);

			position = GetFilePosition(header, date.Day, date.Hour, StatisticDataType.MessagesSent);
			if(position > 0)
				retVal.messagesSent = Read(position, statPath);

			return retVal;
		}
		
		/// <summary>
		/// Opens the file read-only for each value and reads one 8-byte integer at the given
		/// offset.
		/// </summary>
		private long Read(int position, string filePath)
		{
			long retVal                 = 0;
			FileStream fs               = null;
			BinaryReader br             = null;
						
			try
			{
				fs = File.OpenRead(filePath);
				br = new BinaryReader(fs);
				br.BaseStream.Seek(position, 0);
				retVal = br.ReadInt64();
			}
			finally
			{
                if(br != null)
                    br.Close();
                else if(fs != null)
				    fs.Close();
			}

			return retVal;
		}

		/// <summary>
		/// One file per month, named by the four-digit year and two-digit month plus .stat, inside
		/// the directory.
		/// </summary>
		private string GetFilePath(DateTime date)
		{
			return string.Format("{0}{1}.stat", directory, date.ToString("yyyyMM"));
		}
		
		/// <summary>
		/// Closing the reader also closes the stream, so the stream is closed directly only if the
		/// reader was never created.
		/// </summary>
		private StatHeader LoadHeader(string filePath)
		{
			StatHeader header = new StatHeader();
			FileStream fs = null;
			BinaryReader br = null;

			try
			{
				fs = File.OpenRead(filePath);
				br = new BinaryReader(fs);
				header.Load(br);
			}
			finally
			{
				if(br != null)
					br.Close();
				else if(fs != null)
					fs.Close();
			}

			return header;
		}

		/// <summary>
		/// Write positions come from currentHeader, the layout of the current month's file.
		/// </summary>
		private int GetFilePosition(int day, int hour, StatisticDataType statData)
		{
			return GetFilePosition(currentHeader, day, hour, statData);
		}

		/// <summary>
		/// Each hour slot is 8 bytes and a day has 24 of them, 192 bytes, so a 5952-byte block
		/// holds 31 days. For day 3, hour 5, in a block at 602: 602 + 2*192 + 5*8 = 1026. Returns
		/// -1 when the header has no block for the type.
		/// </summary>
		private int GetFilePosition(StatHeader header, int day, int hour, StatisticDataType statData)
		{
			// Uses the given header, so each file's own layout is followed.
			int position = header.GetBlockStart(statData);
			if(position == -1)
				return -1;

			int hourInFile  = (hour * 8);
			int dayInFile   = ((day - 1) * 192);

			position += dayInFile + hourInFile;

			return position;
		}
		
		private bool CreateNewStatFile(string filePath)
		{
			return CreateNewStatFile(filePath, new StatisticDataType[]{});
		}
		
		/// <summary>
		/// Replaces currentHeader before creating the file, so the writer's header always describes
		/// the newest file. Zero bytes fill the header area, a zeroed block follows for each given
		/// type, and then the header is written over the start. Any exception gives false instead
		/// of being thrown.
		/// </summary>
		private bool CreateNewStatFile(string filePath, StatisticDataType[] typeArr)
		{
			FileStream fs = null;
			BinaryWriter bw = null;
			bool retVal = true;
			
			currentHeader = new StatHeader();

			try
			{
				fs = File.Create(filePath);
				bw = new BinaryWriter(fs);

				for(int i=0; i < StatHeader.headerSize; i++)
					bw.Write((byte)0);

				for(int i=0; i < typeArr.Length; i++)
				{
					currentHeader.AddItem(typeArr[i]);
					int blockSize = StatHeader.GetBlockSize(typeArr[i]);

					for(int j = 0; j < blockSize; j++)
						bw.Write((byte)0);
				}

				currentHeader.Write(bw);
			}
			catch
			{
				retVal = false;
			}
            finally
            {
                if(bw != null)
                    bw.Close();
                else if(fs != null)
                    fs.Close();
            }

			return retVal;
		}
	}
}
