namespace EvbeDex.ZallaLio.MailStore
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.IO;

	using EvbeDex.Common;

	/// <summary>
	/// GreyListEntry: A single GrayList record - only stores hashes - no plain text
	/// </summary>
	public class GreyListEntry
	{
		/// <summary>
		/// int: number of valid messages passed
		/// </summary>
		public int passCount;

		/// <summary>
		/// uint: hashed senders ip without last octet
		/// </summary>
		public uint sendersIP;

		/// <summary>
		/// uint: hashed return path
		/// </summary>
		public uint returnPath;

		/// <summary>
		/// uint: hashed recipient address
		/// </summary>
		public uint recipientAddress;

		/// <summary>
		/// DateTime: time GreyListEntry was created
		/// </summary>
		public DateTime creationDate = DateTime.Now;

		/// <summary>
		/// DateTime: time until which GreyListEntry will be maintained
		/// </summary>
		public DateTime recordExpirationDate = DateTime.Now;


		/// <summary>
		/// Creates hashes for the required fields, records timestamp
		/// </summary>
		/// <param name="sendersIP">The remote endpoint's IP</param>
		/// <param name="returnPath">The sender's return path</param>
		/// <param name="recipientAddress">The recipient's address</param>
		public GreyListEntry( string sendersIP, string returnPath, string recipientAddress )
		{
			// The IP is reduced to its first three octets by ConvertIP. The two addresses are
			// trimmed and lowercased before hashing, so case and surrounding spaces do not change
			// the key.
			this.SendersIPString = sendersIP;
			this.ReturnPathString = returnPath.Trim().ToLowerInvariant();
			this.RecipientAddressString = recipientAddress.Trim().ToLowerInvariant();
			this.creationDate = DateTime.Now;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GreyListEntry" /> class.
		/// </summary>
		/// <param name="sendersIP">The senders ip.</param>
		/// <param name="returnPath">The return path.</param>
		/// <param name="recipientAddress">The recipient address.</param>
		public GreyListEntry( uint sendersIP, uint returnPath, uint recipientAddress )
		{
			// These values are taken as already hashed, for entries rebuilt from the saved file.
			this.sendersIP = sendersIP;
			this.returnPath = returnPath;
			this.recipientAddress = recipientAddress;
			this.creationDate = DateTime.Now;
		}

		/// <summary>
		/// Gets greylist time that must pass before messages are passed without issue
		/// </summary>
		/// <returns>Date of expiration of passed messages</returns>
		public DateTime passedMessageExpirationDate
		{
			// This is creation time plus 240 minutes by default. It is used for entries that were
			// never accepted, with passCount still 0.
			get { return this.creationDate.AddMinutes( GreyListManager.passedMessageExpirationInMinutes ); }
		}

		/// <summary>
		/// Gets time that must pass before messages are passed to the users without issue
		/// </summary>
		/// <returns>Date of expiration of block</returns>
		public DateTime blockExpirationDate
		{
			// This is creation time plus the block period, 60 minutes by default. Until then, mail
			// for this entry is refused.
			get { return this.creationDate.AddMinutes( GreyListManager.blockPeriodInMinutes ); }
		}

		/// <summary>
		/// Checks if this session should be dropped or not
		/// </summary>
		/// <returns>true: drop this session not matching requirements<br></br>
		/// false: allow due to previous matches<br></br>
		/// false: allow due to passing grey list period</returns>
		public bool Block
		{
			get { return DateTime.Now < this.blockExpirationDate; }
		}

		/// <summary>
		/// Sets the converted value of the senders IP
		/// </summary>
		public string SendersIPString
		{
			set { this.sendersIP = ConvertIP( value ); }
		}

		/// <summary>
		/// Sets the hashed value of the senders return path
		/// </summary>
		public string ReturnPathString
		{
			set { this.returnPath = ( uint )TextHelper.HashString( value ); }
		}

		/// <summary>
		/// Sets the hashed value of the recipient address
		/// </summary>
		public string RecipientAddressString
		{
			set { this.recipientAddress = ( uint )TextHelper.HashString( value ); }
		}

		/// <summary>
		/// Gets the hash key for the record.
		/// Will this ever collide?  Uncertain by the probability is that it won't
		/// </summary>
		/// <returns>The hashed value of the record</returns>
		public long GetHashKey()
		{
			// The sum is done in long so two large uint hashes do not wrap. Shifted left 32, it
			// fills the high half of the key.
			long lng = ( long )this.returnPath + this.recipientAddress;
			// The low half mixes the subnet value shifted 8 with the low byte of the recipient
			// hash. This must give the same result as the static overload, or Clean and Load would
			// file entries under different keys than IsBlocked looks up.
			return lng << 32 | sendersIP << 8 | recipientAddress & 255;
		}

		/// <summary>
		/// Gets a hash key for an entry based on connection and message details
		/// </summary>
		/// <param name="sendersIP">The remote endpoint's ip</param>
		/// <param name="returnPath">The return path</param>
		/// <param name="recipientAddress">The recipient address</param>
		/// <returns>The hash key for the entry</returns>
		public static long GetHashKey( string sendersIP, string returnPath, string recipientAddress )
		{
			uint IP = GreyListEntry.ConvertIP( sendersIP );
			// Trim and lowercase must match the instance constructor so both key paths agree.
			long recip = TextHelper.HashString( recipientAddress.Trim().ToLowerInvariant() );
			long rPath = TextHelper.HashString( returnPath.Trim().ToLowerInvariant() );
			long lng = rPath + recip;
			return lng << 32 | IP << 8 | recip & 255;
		}

		/// <summary>
		/// Converts the remote endpoint ip address to an unsigned integer.
		/// Only the first three octets are hashed as recommended by RFC. This is to help when some servers use multiple persisting outbound IP
		/// http://tools.ietf.org/html/rfc4408#section-4
		/// 
		/// If the IP isn't formatted as expected, it will be hashed in it's current state
		/// </summary>
		/// <param name="IP">the ip to convert</param>
		/// <returns>the converted ip</returns>
		public static uint ConvertIP( string IP )
		{
			string subnet = GetSubnet( IP );
			string[] subsets = subnet.Split( '.' );
			uint first, second, third;
			if( subsets.Length != 3 || !uint.TryParse( subsets[ 0 ], out first ) || !uint.TryParse( subsets[ 1 ], out second ) || !uint.TryParse( subsets[ 2 ], out third ) )
				return (uint)TextHelper.HashString( IP );

			return first | ( second << 8 ) | ( third << 16 );
		}

		/// <summary>
		/// Returns subnet given a range of 3 octets.
		/// example: "192.168.1" from "192.168.1.123"
		/// </summary>
		/// <param name="ip">The IP to get the subnet for</param>
		/// <returns>The subnet of the IP</returns>
		private static string GetSubnet( string ip )
		{
			int pos = ip.LastIndexOf( '.' );
			if( pos == -1 )
				return ip;

			return ip.Substring( 0, pos );
		}
	}


	/// <summary>
	/// GreyListManager: Contains all greylist data - maintains collections and saves/loads data
	/// </summary>
	public class GreyListManager
	{
		private Dictionary<long, GreyListEntry> greyListDict = new Dictionary<long, GreyListEntry>();
		private object greyListDictLockObj = new object();

		/// <summary>
		/// Length of time a server will be blocked due to unmatching information;
		/// 1 Hour: minimum time acceptable by RFC
		/// </summary>
		public static int blockPeriodInMinutes = 60;

		/// <summary>
		/// Length of time this record will exist if no positive matches are made against it
		/// </summary>
		public static int passedMessageExpirationInMinutes = 240;

		/// <summary>
		/// Length of time after a message is new a record should be saved/removed regardless of use
		/// </summary>
		public static int recordExpirationInDays = 36;

		/// <summary>
		/// Determins if the given message is blocked based on the data given
		/// </summary>
		/// <param name="sendersIP">The remote endpoint's ip</param>
		/// <param name="returnPath">The return path of the message</param>
		/// <param name="recipientAddress">The recipient's address</param>
		/// <param name="timeLeft">The amount of time until the grey list does not block the message</param>
		/// <returns>True if the grey list will block the message</returns>
		public bool IsBlocked( string sendersIP, string returnPath, string recipientAddress, out TimeSpan timeLeft )
		{
			lock( this.greyListDictLockObj )
			{
				long key = GreyListEntry.GetHashKey( sendersIP, returnPath, recipientAddress );
				DateTime now = DateTime.Now;
				GreyListEntry record = null;
				if( this.greyListDict.ContainsKey( key ) )
				{
					record = this.greyListDict[ key ];

					//Check if expired
					if( now > record.passedMessageExpirationDate && record.passCount == 0 || now > record.recordExpirationDate )
					{
						//single forwarding addresses receive a single message from forwarded location on signup
						//if not sucessfully responded the automatic notification will pass (automatic expiration required)
						//new expiration date will be synthesized below
						this.greyListDict.Remove( key );
						record = null;
					}
				}
				if( record == null ) //create new record
				{
					// A new record starts its block period now, so the first attempt from a new
					// triple is always blocked.
					record = new GreyListEntry( sendersIP, returnPath, recipientAddress );
					record.recordExpirationDate = now.AddDays( GreyListManager.recordExpirationInDays );
					this.greyListDict[ key ] = record;
				} // else pass, not expired, traverse

				// When the message is not blocked, timeLeft is zero.
				timeLeft = new TimeSpan();

				if( now < record.blockExpirationDate )
				{
					timeLeft = record.blockExpirationDate.Subtract( now );
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Manages the states when a message is passed.
		/// Resets the index variable and updates timestamps
		/// </summary>
		/// <param name="sendersIP">The remote endpoint's ip</param>
		/// <param name="returnPath">The return path of the message</param>
		/// <param name="recipientAddress">The recipient's address</param>
		public void MessageAccepted( string sendersIP, string returnPath, string recipientAddress )
		{
			lock( this.greyListDictLockObj )
			{
				long key = GreyListEntry.GetHashKey( sendersIP, returnPath, recipientAddress );
				GreyListEntry record = null;
				if( this.greyListDict.ContainsKey( key ) )
				{
					record = this.greyListDict[ key ];
					// Each accepted message extends the record lifetime by 36 days from now. An
					// accept with no existing record is ignored.
					record.recordExpirationDate = DateTime.Now.AddDays( GreyListManager.recordExpirationInDays );
					record.passCount++;
				}
			}
		}

		/// <summary>
		/// Frees the object when all memory messages have been handled
		/// </summary>
		public void Clean()
		{
			lock( this.greyListDictLockObj )
			{
				// Expired records are collected first, because removing from a Dictionary while
				// enumerating it throws.
				List<GreyListEntry> cleanList = new List<GreyListEntry>();
				foreach( GreyListEntry record in this.greyListDict.Values )
				{
					// Check if expired
					if( DateTime.Now > record.passedMessageExpirationDate && record.passCount == 0 || DateTime.Now > record.recordExpirationDate )
						cleanList.Add( record );
				}

				foreach( GreyListEntry record in cleanList )
					this.greyListDict.Remove( record.GetHashKey() );
			}
		}

		/// <summary>
		/// Builds a string representation of the grey lists 
		/// </summary>
		/// <returns>string representaion of the greylists</returns>
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();

			// Dump takes no lock, unlike the other members.
			sb.AppendFormat( "{0} Entries\r\n\r\n", this.greyListDict.Values.Count );

			foreach( GreyListEntry record in this.greyListDict.Values )
			{
				sb.Append( record.ToString() + "\r\n" );
			}
			return sb.ToString();
		}

		/// <summary>
		/// Saves the record dictionary to a binary file for future use on same server.<br></br>
		/// backwards compatibility maintained only for legacy files always written in optimized format
		/// </summary>
		/// <param name="filePath">the path of the file to write to</param>
		public void Write( string filePath )
		{
			lock( this.greyListDictLockObj )
			{
				// Data is written to a .tmp file beside the target and then moved into place, so a
				// crash mid-write does not leave a half-written file under the real name.
				string tempPath = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( filePath ) ?? string.Empty, System.IO.Path.GetFileNameWithoutExtension( filePath ) + ".tmp" );

				List<GreyListEntry> tempList = new List<GreyListEntry>();

				foreach( GreyListEntry record in this.greyListDict.Values )
				{
					bool keep = true;
					if( DateTime.Now > record.passedMessageExpirationDate && record.passCount == 0 || DateTime.Now > record.recordExpirationDate )
					{
						keep = false;
					}

					if( keep )
						tempList.Add( record );
				}

				using( BinaryWriter writer = new BinaryWriter( File.OpenWrite( tempPath ) ) )
				{
					// The -1 marker tells Load this is the new format. A legacy file starts with a
					// non-negative record count instead.
					int versionMarker = -1;
					int passCode = 1985229328;
					writer.Write( versionMarker );
					writer.Write( passCode );

					writer.Write( tempList.Count );
					foreach( GreyListEntry record in tempList )
					{
						writer.Write( record.sendersIP );
						writer.Write( record.returnPath );
						writer.Write( record.recipientAddress );

						// The field order here must match the read order in Load exactly.
						writer.Write( record.recordExpirationDate.ToBinary() );
						writer.Write( record.creationDate.ToBinary() );
						writer.Write( record.passCount );
					}
				}
				// File.Move will not overwrite an existing file, so the old one is deleted first.
				if( File.Exists( filePath ) )
					File.Delete( filePath );

				File.Move( tempPath, filePath );
			}
		}

		/// <summary>
		/// Reads a saved record dictionary to preserve maintenance records when service is restarted
		/// </summary>
		/// <param name="filePath">The file path to load from</param>
		public void Load( string filePath )
		{
			try
			{
				lock( this.greyListDictLockObj )
				{
					if( !File.Exists( filePath ) )
						return;

					using( BinaryReader reader = new BinaryReader( File.OpenRead( filePath ) ) )
					{
						int count = reader.ReadInt32();
						// A new-format file is read only if the magic number also matches.
						// Otherwise it is silently skipped and the dictionary is left as it was.
						if( count == -1 ) // correct version
						{
							int passCode = reader.ReadInt32();
							if( passCode == 1985229328 )
							{
								count = reader.ReadInt32();

								// For example, 1000 entries preallocates 1100 slots.
								this.greyListDict = new Dictionary<long, GreyListEntry>( ( int ) ( count * 1.1 ) ); //set a 10% greater maximum pass on load to prevent triggering an unneeded resize
								for( int i = 0; i < count; i++ )
								{
									uint senderIP = reader.ReadUInt32();
									uint returnPath = reader.ReadUInt32();
									uint recipientAddress = reader.ReadUInt32();

									DateTime recordExpirationDate = DateTime.FromBinary( reader.ReadInt64() );
									DateTime creationDate = DateTime.FromBinary( reader.ReadInt64() );
									int passCount = reader.ReadInt32();

									GreyListEntry record = new GreyListEntry( senderIP, returnPath, recipientAddress );
									record.recordExpirationDate = recordExpirationDate;
									record.passCount = passCount;
									record.creationDate = creationDate;

									// Entries are keyed again by GetHashKey, and duplicate keys
									// overwrite. The new-format path replaces the dictionary; the
									// legacy path adds to the existing one.
									this.greyListDict[ record.GetHashKey() ] = record;
								}
							}
						}
						else //legacy, backwards compatability
						{
							for( int i = 0; i < count; i++ )
							{
								string sendersIP = reader.ReadString();
								string returnPath = reader.ReadString();
								string recipientAddress = reader.ReadString();

								// Fields the new format does not keep are read and discarded only
								// to advance the stream. Creation time is reset to now, so legacy
								// entries start a fresh block period.
								DateTime.FromBinary( reader.ReadInt64() );
								DateTime.FromBinary( reader.ReadInt64() );
								DateTime recordExpirationDT = DateTime.FromBinary( reader.ReadInt64() );
								reader.ReadInt32();
								int passCount = reader.ReadInt32();

								GreyListEntry record = new GreyListEntry( sendersIP, returnPath, recipientAddress );
								record.recordExpirationDate = recordExpirationDT;
								record.passCount = passCount;
								record.creationDate = DateTime.Now;

								//always save in the new format
								this.greyListDict[ record.GetHashKey() ] = record;
							}
						}
					}
				}
			}
			catch
			{
				//File methods may not work correctly in a partial environment.
				//Hosted environments fail to allow greylisting regardless, making this a safe catch
			}
		}
	}
}
