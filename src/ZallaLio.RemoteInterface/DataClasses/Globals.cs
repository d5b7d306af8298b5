using System;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// These values are stored and sent as numbers, so an existing value must never be renumbered.
	/// </summary>
	public enum UserType
	{
		Mailbox = 0,
		Alias = 1,
		List = 2,
		None = 3
	}
	public enum RelayOptionType
	{
		Noone = 0,
		Anyone = 1,
		LocalHosts = 2,
		LocalUsers = 3
	}

	public enum DoubleBounceOptionType
	{
		Delete = 0,
		SendToPostmaster = 1
	}

	[Serializable]
	public class UserAutoResponseData
	{
		protected bool _IsHTML = true;
		protected bool _Enabled = false;
		protected string _Subject = string.Empty;
		protected string _Body = string.Empty;
		/// <summary>
		/// The default restriction is one reply per sender per day, and the four-argument
		/// constructor sets it too.
		/// </summary>
		protected AutoResponseRestrictionType _Restriction = AutoResponseRestrictionType.OncePerDayPerSender;

		public UserAutoResponseData(bool enabled, string subject, string body, bool ishtml)
		{
			this._Restriction = AutoResponseRestrictionType.OncePerDayPerSender;
			this._Enabled = enabled;
			this._Subject = subject;
			this._Body = body;
			this._IsHTML = ishtml;
		}

		public UserAutoResponseData(bool enabled, string subject, string body, bool ishtml, AutoResponseRestrictionType restriciton)
		{
			this._Restriction = restriciton;
			this._Enabled = enabled;
			this._Subject = subject;
			this._Body = body;
			this._IsHTML = ishtml;
		}

		public bool IsHTML
		{
			get { return _IsHTML; }
			set { _IsHTML = value; }
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		public string Subject
		{
			get { return _Subject; }
			set { _Subject = value; }
		}

		public string Body
		{
			get { return _Body; }
			set { _Body = value; }
		}

		public AutoResponseRestrictionType Restriction
		{
			get { return _Restriction; }
			set { _Restriction = value; }
		}
	}
	
	[Serializable]
	public class UserStatistics
	{
		private string email;
		private StatisticData statData;

		public String Email
		{
			get { return email; }
		}

		public StatisticData StatData
		{
			get { return statData; }
		}

		/// <summary>
		/// Keeps the given StatisticData as it is, so changing that object later also shows up
		/// here.
		/// </summary>
		public UserStatistics(String email, StatisticData statData)
		{
			this.email = email;
			this.statData = statData;
		}
	}
	

	public enum AutoResponseRestrictionType
	{
		None = 0,
		OncePerDayPerSender = 1
	}

	/// <summary>
	/// ContentFilterGroupMatchType indicates whether a ContentFilterRuleset
	/// by means of the ContentFilterRules it contains, return a successful
	/// match if any rule is matched (as in OR) or all rules must be matched.
	/// </summary>
	public enum ContentFilterGroupMatchType
	{
		/// <summary>
		/// No explicit numbers are given, so the values follow declaration order from 0, and
		/// inserting or reordering a member shifts every later value.
		/// </summary>
		And,
		Or
	}

	/// <summary>
	/// ContentFilterField indicates what the comparison in a ContentFilterRule will
	/// be made on, typically things like the BodyText, Subject, etc.
	/// </summary>
	public enum ContentFilterField
	{
		Subject,
		FromAddress,
		BodyText,
		ToAddress,
		Sender,
		HeaderText,
		SendingServerIP,
		SpamWeight
	}

	/// <summary>
	/// ContentFilterFieldType indicates what the comparison in a ContentFilterRule will
	/// be made on, typically things like the BodyText, Subject, etc.
	/// </summary>
	public enum ContentFilterFieldType2
	{
		/// <summary>
		/// Numbered implicitly in declaration order, so new members must go at the end to keep
		/// stored values the same.
		/// </summary>
		FromAddress,
		FromDomain,
		FromTrustedSender,
		WordsInSubject,
		WordsInBody,
		WordsInSubjectOrBody,
		WordsInFrom,
		WordsInTo,
		WordsInHeaders,
		WordsInMessage,
		ToAddress,
		ToDomain,
		ToMe,
		MyNameInTo,
		MyNameNotInTo,
		MyNameInToOrCC,
		AttHas,
		AttFilename,
		AttExtension,
		AttSize,
		PriorityHigh,
		PriorityNormal,
		PriorityLow,
		AutomatedMessage,
		MessageSizeOver,
		MessageSizeUnder,
		DateRange,
		SendingServerIP,
		SpamWeight
	}

	/// <summary>
	/// ContentFilterAction determines what will be done with a message if it
	/// can be matched by all rules in the filter.
	/// </summary>
	public enum ContentFilterAction 
	{
		/// <summary>
		/// Numbered by position, so reordering changes the meaning of values already saved.
		/// </summary>
		DeleteMessage,
		ForwardMessage,
		BounceMessageToSender,
		MoveToFolder
	}

	/// <summary>
	/// ContentFilterType indicates the operation performed on a String and a
	/// value in a mail message property.
	/// </summary>
	public enum ContentFilterType
	{
		/// <summary>
		/// Numbered by position from 0, so the order must stay fixed.
		/// </summary>
		Equals,
		DoesntEqual,
		BeginsWith,
		EndsWith,
		Contains,
		DoesntContain
	}

	/// <summary>
	/// General moved ContentFilterType2.  this is used in client end.
	/// </summary>
	public enum ContentFilterType2
	{
		/// <summary>
		/// A smaller set of comparisons whose numbers differ from ContentFilterType past
		/// DoesntEqual, so values cannot be cast between the two.
		/// </summary>
		Equals,
		DoesntEqual,
		Contains,
		DoesntContain
	}

	public enum ContentFilterActionType
	{
        /// <summary>
        /// Explicit numbers let new actions be added without changing the values of the ones
        /// already stored.
        /// </summary>
        None = 0,
		Delete = 1,
		Forward = 2,
		Bounce = 3,
        MoveToFolder = 4,
        AddHeader = 5,
        PrefixSubject = 6,
        CopyToAddress = 7
	}

	public enum VirusScannerType
	{
		None = 0,
		TrendMicro = 1
	}

	public enum VirusActionOption
	{
		Delete = 0,
		InformSender = 1
	}

	public enum OutboundDeliveryBindingOption
	{
		PrimaryIP = 0,
		SpecifiedIP = 1,
		DomainsIP = 2
	}
};
