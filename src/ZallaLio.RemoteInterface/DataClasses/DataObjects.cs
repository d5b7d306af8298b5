/*
 * Serializable data records for mail-server settings and counters: a blocklist lookup entry that
 * sorts by its name, SPF switches with a weight per check result, and traffic totals that combine
 * with the + operator and can be tied to a user address and type. The classes only store values
 * and check none of their input.
 */
using System;
using System.Web;
using System.Text;
using EvbeDex.Standards.Email;

using EvbeDex.Common;
using ZallaLio.Config.Messages;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Class used to hold an ip4r lookup (DNSBL)
	/// </summary>
	[Serializable()]
	public class SpamIp4rLookupData : IComparable
	{
		//! Name of the lookup...
		public String name 
		{
			get {return _name;}
			set {_name = value;}
		}
		/// <summary>
		/// Backing fields start as empty strings, so a lookup built with the parameterless
		/// constructor returns empty text, not null, until something else is assigned.
		/// </summary>
		protected String _name = "";

		//! Description of the lookup...
		public String description
		{
			get {return _description;}
			set {_description = value;}
		}
		protected String _description = "";
		
		//! Equivalent domain lookup
		public string domainLookup
		{
			get {return _domainLookup;}
			set {_domainLookup = value;}
		}
		protected string _domainLookup = "";
		
		//! True/False based on if ip4v lookup
		public bool enabled = false;
		//! True/False based on if smtp ip4r lookup
		public bool smtpEnabled = false;
		//! Weight for each ip4r lookup...
		public int weight = 10;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public SpamIp4rLookupData()
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name"></param>
		/// <param name="description"></param>
		/// <param name="domainLookup"></param>
		public SpamIp4rLookupData(String name, String description, string domainLookup)
		{
			this.name = name;
			this.description = description;
			this.domainLookup = domainLookup;
		}

		#region IComparable Members
		/// <summary>
		/// Compare
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo(object obj)
		{
			// Orders lookups by name with String.CompareTo, which is culture-sensitive; obj must
			// be a SpamIp4rLookupData, since the cast throws for any other type.
			return this._name.CompareTo( ((SpamIp4rLookupData)obj).name );
		}
		#endregion
	}
	/// <summary>
	/// SPF settings
	/// </summary>
	[Serializable()]
	public class SPF_SettingsData
	{
		public bool enabled = true;
		public bool smtpEnabled = false;

		/// <summary>
		/// One weight per SPF result; with these defaults only Fail (30) and SoftFail (10) carry a
		/// nonzero weight.
		/// </summary>
		public int wtPass = 0;
		public int wtFail = 30;
		public int wtSoftFail = 10;
		public int wtNeutral = 0;
		public int wtNone = 0;
		public int wtNoRecord = 0;
		public int wtTempError = 0;
		public int wtPermError = 0;

		public SPF_SettingsData()
		{}
	}
	[Serializable()]
	public class StatisticData
	{
		public long Size
		{
			get { return size; }
			set	{ size = value; }
		}
		
		/// <summary>
		/// The four counters have getters only, so they are fixed by the constructor and change
		/// only by building a new object, as the + operator does; Size alone has a setter.
		/// </summary>
		public long BytesReceived
		{
			get { return bytesReceived; }
		}
		
		public long BytesSent
		{
			get { return bytesSent; }
		}

		public long MessagesReceived
		{
			get	{ return messagesReceived; }
		}

		public long MessagesSent
		{
			get { return messagesSent; }
		}

		private long size = 0;
		private long bytesReceived = 0;
		private long bytesSent = 0;
		private long messagesReceived = 0;
		private long messagesSent = 0;

		public StatisticData(long bytesReceived, long bytesSent, long messagesReceived, long messagesSent, long size)
		{
			this.bytesReceived = bytesReceived;
			this.bytesSent = bytesSent;
			this.messagesReceived = messagesReceived;
			this.messagesSent = messagesSent;
			this.size = size;
		}

		public StatisticData()
		{}

		public static StatisticData operator+(StatisticData a, StatisticData b)
		{
			// Builds a new instance field by field and leaves both operands unchanged, e.g. 100
			// and 50 bytes received give 150.
			return new StatisticData(a.bytesReceived + b.bytesReceived,
										a.bytesSent + b.bytesSent,
										a.messagesReceived + b.messagesReceived,
										a.messagesSent + b.messagesSent,
										a.Size + b.Size);
		}
	}

	[Serializable()]
	public class StatisticUserData
	{
		public String email = "";
		public UserType userType = UserType.None;
		/// <summary>
		/// The only constructor assigns this field, so this default is always replaced.
		/// </summary>
		public StatisticData statData = new StatisticData();

		public StatisticUserData(string email, UserType userType, StatisticData statData)
		{
			this.email = email;
			this.userType = userType;
			this.statData = statData;
		}
	}

}; //end of namespace
