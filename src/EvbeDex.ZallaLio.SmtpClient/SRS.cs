/*
 * Rewrites a mail return path into an SRS0 or SRS1 forwarding address, and turns such an address
 * back into its previous form when a bounce comes back. WrapToForward tries the input as SRS0,
 * then as SRS1, then as a plain user@host address, and builds a new address whose SendingServer is
 * this domain. UnWrapToBounce parses SRS1 before SRS0 and checks both the hash and the timestamp,
 * throwing if either check fails. TimeStamp supplies a two-character day stamp, and Parts splits
 * an address at its last divider character.
 */
using System;
using System.Security.Cryptography; 
using System.Runtime.CompilerServices;
using System.Globalization;


namespace EvbeDex.ZallaLio.SmtpClient
{
	public class SRS
	{
		private SRS()
		{			
		}

		#region TimeStamp class
		private class TimeStamp
		{
			private TimeStamp()
			{}
			static string Base32Vals = "0123456789ACDEFHJKLMNPQRSTUVWXYZ";

			private static int GetCurrentTS()
			{
				DateTime utcNow = DateTime.UtcNow;
				// Each year adds 366 and each day adds one, so consecutive days give consecutive
				// values, and the modulo keeps the result in 0–1023, which is exactly two base-32
				// digits.
				return (utcNow.Year * 366 + utcNow.DayOfYear + 124) % 1024;
			}

			public static string Generate()
			{
				return ToBase32(GetCurrentTS());
			}

			public static bool Validate(string stamp)
			{
				int TS = FromBase32(stamp);
				int CurTs = GetCurrentTS();
				// Handles wrap-around: a stamp of 1022 checked when the current value is 1 becomes
				// 1025 - 1022 = 3, which is accepted; a stamp ahead of the current value, such as
				// 5 against 3, gives 1022 and is rejected.
				if(CurTs < TS)
					CurTs += 1024;
				// Only stamps 0 to 3 days old pass.
				return (CurTs - TS) < 4;
			}

			// To print value in Base32 representation
			private static string ToBase32( int val )
			{
				val %= 1024;
				// For example, 1000 gives indexes 31 and 8, which is "Z8".
				return "" + Base32Vals[val/32] + Base32Vals[val%32];
			}


			// To convert value from Base32 representation
			private static int FromBase32( string val  )
			{
				// Reads only the first two characters, and IndexOf returns -1 for any character
				// outside the alphabet.
				int b1 = Base32Vals.IndexOf( val[0]  );
				int b2 = Base32Vals.IndexOf( val[1] );
				return b1*32 + b2;
			}

		}
		#endregion TimeStamp class
		#region SRS1 class
		public class SRS1
		{
			public string SRSVersion = "SRS1";
			public string HHH = "HHH";
			public string bForwardingDomain = "";
			public string bHHH = "";
			public string bTT = TimeStamp.Generate();

			public string	OriginalSenderServer;
			public string	OriginalSenderUser;
			public string	SendingServer;

			public string GenerateHash()
			{
				string Src = "skjyh"
					+ bTT
					+ "sg,"
					+ this.bForwardingDomain
					+ this.OriginalSenderServer
					+ this.OriginalSenderUser
					+ this.SendingServer
					+ " kjhg ";

				// Packs the 32-bit string hash into four bytes, most significant first.
				int HashCode = Src.GetHashCode();
				byte[] hashbytes = new byte[4];
				hashbytes[0] = (byte)((HashCode & 0xFF000000) >> 24);
				hashbytes[1] = (byte)((HashCode & 0xFF0000) >> 16);
				hashbytes[2] = (byte)((HashCode & 0xFF00) >> 8);
				hashbytes[3] = (byte)((HashCode & 0xFF));
				// Base64 of four bytes is eight characters, so the first four cover only the top
				// three bytes; upper-casing makes the output match the case-insensitive comparison
				// in ValidateHash.
				return Convert.ToBase64String(hashbytes).Substring(0, 4).Replace('=', 'A').Replace('/', 'B').ToUpper(CultureInfo.InvariantCulture);
			}

			public bool ValidateHash()
			{
				string NewHash = GenerateHash();
				// Recomputes the hash from the parsed fields and compares it with the one carried
				// in the address, ignoring case.
				if(string.Compare(NewHash, this.HHH, true) == 0)
				{
					return true;
				}
				return false;			
			}

			public bool Parse(string email)
			{
				if(email.StartsWith("SRS1="))
				{
					// The "==" in the SRS1 layout leaves Parts[3] empty, so that part is skipped;
					// Parts[7] is the user@server tail and is split by Parts.
					string[] Parts = email.Split("=".ToCharArray(), 8);
					if(Parts.Length != 8)
						return false;

					this.SRSVersion = Parts[0];
					this.HHH = Parts[1];
					this.bForwardingDomain = Parts[2];
					this.bHHH = Parts[4];
					this.bTT = Parts[5];
					this.OriginalSenderServer = Parts[6];
					this.OriginalSenderUser = new Parts(Parts[7]).user;
					this.SendingServer = new Parts(Parts[7]).server;
					return true;
				}
				return false;
			}

			public override string ToString()
			{
				// "HHH" marks a hash not yet computed, so the hash is worked out and stored on the
				// first call; fields changed after that call are not reflected in the stored hash.
				if(this.HHH == "HHH")
					this.HHH = this.GenerateHash();
				// Produces SRS1=H=F==B=T=O=U@S.
				return String.Format("{0}={1}={2}=={3}={4}={5}={6}@{7}", 
					SRSVersion,
					this.HHH ,
					bForwardingDomain,
					bHHH ,
					bTT ,
					OriginalSenderServer,
					OriginalSenderUser,
					SendingServer);
			}
			public Parts GetParts()
			{
				return new Parts(this.ToString());
			}


		}
		#endregion
		#region SRS0 class
		public class SRS0
		{
			public string SRSVersion = "SRS0";
			public string HHH = "HHH";
			public string   TT = TimeStamp.Generate();

			public string	OriginalSenderServer;
			public string	OriginalSenderUser;
			public string	SendingServer;

	
			public string GenerateHash()
			{
				string Src = "sgh" + TT + "sg,"
					+ OriginalSenderServer
					+ OriginalSenderUser
					+ SendingServer
					+ " kjhg ";

				int HashCode = Src.GetHashCode();
				byte[] hashbytes = new byte[4];
				hashbytes[0] = (byte)((HashCode & 0xFF000000) >> 24);
				hashbytes[1] = (byte)((HashCode & 0xFF0000) >> 16);
				hashbytes[2] = (byte)((HashCode & 0xFF00) >> 8);
				hashbytes[3] = (byte)((HashCode & 0xFF));
				return Convert.ToBase64String(hashbytes).Substring(0, 4).Replace('=', 'A').Replace('/', 'B').ToUpper(CultureInfo.InvariantCulture);
			}

			public bool ValidateHash()
			{
				string NewHash = GenerateHash();
				if(string.Compare(NewHash, this.HHH, true) == 0)
				{
					return true;
				}

				return false;
			
			}



			public bool Parse(string email)
			{
				if(email.StartsWith("SRS0="))
				{
					// An SRS0 address is SRS0=H=T=O=U@S, so a limit of five parts leaves the
					// user@server tail whole.
					string[] Parts = email.Split("=".ToCharArray(), 5);
					if(Parts.Length != 5)
						return false;

					this.SRSVersion = Parts[0];
					this.HHH = Parts[1];
					this.TT = Parts[2];
					this.OriginalSenderServer = Parts[3];
					this.OriginalSenderUser = new Parts(Parts[4]).user;
					this.SendingServer = new Parts(Parts[4]).server;
					return true;
				}
				return false;
			}

			public override string ToString()
			{
				if(this.HHH == "HHH")
					this.HHH = this.GenerateHash();
				return String.Format("{0}={1}={2}={3}={4}@{5}", this.SRSVersion, this.HHH , this.TT  ,this.OriginalSenderServer,  this.OriginalSenderUser,  this.SendingServer);
			}
			public Parts GetParts()
			{
				return new Parts(this.ToString());
			}
		}
		#endregion
		#region Parts class
		public class Parts
		{
			public string user;
			public string server;
			readonly char []dividerChars = {'@', '%', '/'};
			/// <summary>
			/// Tries '@' first and falls back to '%' and then '/' only when no '@' is present,
			/// splitting at the last occurrence; if none is found, both parts are empty.
			/// </summary>
			public Parts(string s)
			{
				int position = -1;

				foreach( char dividerChar in dividerChars )
				{
					position = s.LastIndexOf(dividerChar);
					if ( position != -1 )
						break;
				}

				if(position == -1)
				{
					user = server = "";
					return;
				}
				user = s.Substring(0, position);
				server = s.Substring(position+1);
			}
			public override string ToString()
			{
				return this.user + "@" + this.server;
			}
		}
		#endregion
		#region static methods
		public static string WrapToForward(string returnPath, string thisDomainName)
		{
			string newPath = "";

			SRS0 newSRS0 = new SRS0();
			SRS1 newSRS1 = new SRS1();

			// SRS0 is tested first; each parse only accepts its own prefix.
			if(newSRS0.Parse(returnPath))
			{
				// previously wrapped by someone else pass it along
				SRS1 nextSRS1 = new SRS1();
				// The previous hop's domain becomes the forwarding domain, and its hash and stamp
				// are carried over so that UnWrapToBounce can rebuild the same SRS0.
				nextSRS1.bForwardingDomain = newSRS0.SendingServer;
				nextSRS1.bHHH = newSRS0.HHH;
				nextSRS1.bTT = newSRS0.TT;
				nextSRS1.OriginalSenderServer = newSRS0.OriginalSenderServer;
				nextSRS1.OriginalSenderUser = newSRS0.OriginalSenderUser;
				nextSRS1.SendingServer = thisDomainName;
				newPath = nextSRS1.ToString();
			}
			else if(newSRS1.Parse(returnPath))
			{
				// Re-wrapping keeps the first forwarding hop's data and replaces only
				// SendingServer, so the address does not grow with each hop.
				SRS1 nextSRS1 = new SRS1();
				nextSRS1.bForwardingDomain = newSRS1.bForwardingDomain;
				nextSRS1.bHHH = newSRS1.bHHH;
				nextSRS1.bTT = newSRS1.bTT;
				nextSRS1.OriginalSenderServer = newSRS1.OriginalSenderServer;
				nextSRS1.OriginalSenderUser = newSRS1.OriginalSenderUser;
				nextSRS1.SendingServer = thisDomainName;
				newPath = nextSRS1.ToString();
			}
			else if(returnPath.IndexOf("@") != -1)
			{
				// A fresh timestamp comes from the field initializer, and ToString computes the
				// hash.
				SRS0 nextSRS0 = new SRS0();
				nextSRS0.OriginalSenderServer = (new Parts(returnPath)).server;
				nextSRS0.OriginalSenderUser = (new Parts(returnPath)).user;
				nextSRS0.SendingServer = thisDomainName;
				newPath = nextSRS0.ToString();
			}
			else
				newPath = "";

			// Input that is not SRS and contains no '@' returns an empty string.
			return newPath;
		}
		public static string UnWrapToBounce(string email, string thisDomainName)
		{
			SRS0 newPath = new SRS0();
			SRS1 newSRS1 = new SRS1();

			if(newSRS1.Parse(email))
			{
				if(!newSRS1.ValidateHash())
					throw new Exception("BOUNCE FAILED VALIDATION on " + thisDomainName);	// bounce failed validation
				if(!TimeStamp.Validate(newSRS1.bTT))
					throw new Exception("BOUNCE FAILED VALIDATION on " + thisDomainName);	// bounce failed validation

				// Rebuilds the SRS0 that the earlier hop produced; because HHH is set here,
				// ToString keeps it rather than computing a new one.
				newPath.HHH = newSRS1.bHHH;
				newPath.OriginalSenderServer = newSRS1.OriginalSenderServer;
				newPath.OriginalSenderUser = newSRS1.OriginalSenderUser;
				newPath.SendingServer = newSRS1.bForwardingDomain;
				newPath.TT = newSRS1.bTT;
				return newPath.ToString();
			}
			else if(newPath.Parse(email))
			{
				if(!newPath.ValidateHash())
					throw new Exception("BOUNCE FAILED VALIDATION on " + thisDomainName);	// bounce failed validation
				if(!TimeStamp.Validate(newPath.TT))
					throw new Exception("BOUNCE FAILED VALIDATION on " + thisDomainName);	// bounce failed validation
				// The fully unwrapped original sender.
				return newPath.OriginalSenderUser + "@" + newPath.OriginalSenderServer;
			}
			// Addresses without an SRS0= or SRS1= prefix return an empty string.
			return "";
		}
		#endregion
	}
}
