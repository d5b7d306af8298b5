/*
 * Answers an LDAP search request from one user's address book. Process reads the request's BER
 * fields in their fixed order and then picks one of three searches. One search is an objectClass
 * probe with an empty base object. One looks up a single contact named by mail= in the base
 * object. The last filters all contacts. Each hit becomes its own SearchResultEntry, and one
 * SearchResultDone always closes the reply. ApplyFilter walks the filter tree, MatchContact maps
 * LDAP attribute names onto the contact's email and name, and Match does the case-insensitive
 * comparison. Process sets the time-limit fields and the address book name before the search
 * helpers read them, so those helpers depend on Process running first.
 */
using System;
using System.Collections;
using System.Text;

using TcpServerLib.LDAP;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;
using TcpServerLib.LDAP.ClientApplications;
using TcpServerLib.LDAP.ClientApplications.Common;
using TcpServerLib.LDAP.ClientApplications.SearchUtils;
using TcpServerLib.LDAP.ClientApplications.SoundexUtils;
using EvbeDex.ZallaLio.MailStore;
using Boolean = TcpServerLib.LDAP.Utilities.Boolean;

namespace TcpServerLib.LDAP.ClientApplications
{
	/// <summary>
	/// Handles a search request.
	/// </summary>
	internal class SearchRequest : LdapProcess
	{

		/// <summary>
		/// Environment.TickCount in milliseconds when Process began; TimeIsUp measures against it.
		/// </summary>
		private int _timeStarted = 0;
		/// <summary>
		/// Allowed run time in milliseconds; a value of zero or less means no limit.
		/// </summary>
		private int _timeLimit = 0;
		private string emailAddress = "";
		/// <summary>
		/// Set by Process from an addressbook= entry in the base object and passed to every address
		/// book lookup along with emailAddress.
		/// </summary>
		private string addressBookName = "";

		public SearchRequest( string emailAddress )
		{
			this.emailAddress = emailAddress;
		}

		public override ServerMessage Process(ClientMessage message)
		{
			_timeStarted = Environment.TickCount;
			ApplicationIdentifier responseAppID = null;

			// Each field below starts where the previous one ended, so the reads must stay in this
			// order.
			int index = message.LdapDataIndex;
			Utf8String baseObject = new Utf8String(message.Content , index , true);
			index += baseObject.AllBytes.Length;

			Debugging.ToOutputWindow("SearchRequest; received bytes: " + message.Content.Length + "; base object: " + baseObject.Value);

			// Scans the comma-separated base object for an addressbook=name entry, e.g.
			// "addressbook=Work, dc=x" selects the book "Work".
			string ob = baseObject.Value.Trim();
			if (ob.Length > 0)
			{
				string[] entries = ob.Split(',');
				foreach (string part in entries)
				{
					string[] keyAndValue = part.Split('=');
					if (keyAndValue.Length == 2 && keyAndValue[0].Trim().ToLowerInvariant() == "addressbook")
					{
						addressBookName = keyAndValue[1].Trim();
					}
				}
			}

			Integer scope = new Integer(message.Content , index , true);
			index += scope.AllBytes.Length;

			Integer derefAliases = new Integer(message.Content , index , true);
			index += derefAliases.AllBytes.Length;

			Integer sizeLimit = new Integer(message.Content , index , true);
			index += sizeLimit.AllBytes.Length;

			Integer timeLimit = new Integer(message.Content , index , true);
			// The client's limit is in seconds; one second is taken off as margin, e.g. 5 becomes
			// 4000 ms. A client value of 0 or 1 gives 0 or less, which TimeIsUp reads as no limit.
			_timeLimit = (timeLimit.Value - 1) * 1000;
			index += timeLimit.AllBytes.Length;

			Bool typesOnly = new Bool(message.Content , index , true);
			index += typesOnly.AllBytes.Length;

			SearchFilter filter = new SearchFilter(message.Content , index);
			index += filter.AllBytes.Length;

			AttributeList list = new AttributeList(message.Content , index , true);		// Attributes 

			// If parsing alone used up the limit, only a SearchResultDone with TimeLimitExceeded
			// is sent; responseAppID is still null here.
			if (this.TimeIsUp)
				return new ServerMessage(message.AppID , responseAppID , BuildClosingResponse(message , LdapApplication.SearchResultDone , ResultCode.TimeLimitExceeded));

			responseAppID = new ApplicationIdentifier(message.AppID.BerClass , message.AppID.BerEncoding , LdapApplication.SearchResultEntry);
			byte[] data;
			byte[] closingResponse;
			ResultCode resultCode;
			string userName;
			string domain;

			/// 找出Base Object是不是包含使用者帳號
			bool specificUser = this.ReadBaseObject(baseObject.Value , out userName , out domain);
			// The objectClass probe only applies when the base object is blank, so ReadBaseObject
			// has left domain empty.
			if (this.IsServerObjectSearch(filter) && baseObject.Value.Trim().Length == 0)
			{
				session.LogDebug("Performing Server Object Search");
				data = this.SearchServerObjects(sizeLimit.Value , filter , list);
				Utf8String objectNameBytes = this.BuildObjectNameForObjectSearch(domain);
				// The entry's object name must come before its attribute sequence inside the
				// SearchResultEntry.
				data = Bytes.Join(objectNameBytes.AllBytes , data);
				data = ResponseHelper.BuildResponse(message, responseAppID, data);
				resultCode = ResultCode.Success;

			}
			else if (specificUser && baseObject.Value.Length > 0)
			{
				// Get specific user information
				session.LogDebug("Performing User Details Search");
				ContactInfo contactInfo = null;
				this.SearchContact(domain , userName , out contactInfo);
				if (contactInfo != null)
				{
					Utf8String objectName = new Utf8String(string.Format("mail=\"{0}\", dc=\"{1}\"", userName + "@" + domain, domain));
					ResultEntry resultEntry = new ResultEntry(contactInfo , list);
					data = ResponseHelper.BuildResponse(message, responseAppID, Bytes.Join(objectName.AllBytes, resultEntry.DataBytes));
					resultCode = ResultCode.Success;
				}
				else
				{
					// With no matching contact, no entry is sent and only the closing NoSuchObject
					// result goes out.
					data = new byte[0];
					resultCode = ResultCode.NoSuchObject;
				}
			}
			else if( specificUser == false )
			{
				session.LogDebug("Performing Domain Users Search");

				/// 確定Attributes內至少回傳(cn)
				if (list.Attributes.Length == 0)
				{
					// An empty attribute list in LDAP asks for all attributes, so every supported
					// attribute is added before the entries are built.
					list.AddRange(Converter.ToUtf8String(SupportedAttributes.GetAll()));
				}

				ResultEntry[] results = this.SearchContacts(sizeLimit.Value, filter, list);

				ArrayList oneTimeResults = new ArrayList();
				foreach (ResultEntry result in results)
				{
					Utf8String objectName = new Utf8String(string.Format("mail=\"{0}\", dc=\"{1}\"", result.Email , result.Domain));
					// Each contact is wrapped as a separate SearchResultEntry message, and the raw
					// bytes are appended one after another into a single buffer.
					oneTimeResults.AddRange(ResponseHelper.BuildResponse(message, responseAppID, Bytes.Join(objectName.AllBytes, result.DataBytes)));	// Send one by one
				}
				data = oneTimeResults.ToArray(typeof(byte)) as byte[];
				resultCode = ResultCode.Success;
			}
			else
			{
				session.LogDebug("Unsupported search type");
				data = new byte[0];
				resultCode = ResultCode.NoSuchObject;
			}

			// The SearchResultDone goes after any entries in the same ServerMessage payload.
			closingResponse = this.BuildClosingResponse(message , LdapApplication.SearchResultDone , resultCode);

			return new ServerMessage(message.AppID , responseAppID , Bytes.Join(data , closingResponse));
		}

		#region Private members and methods


		private bool TimeIsUp
		{
			get
			{
				// The limit is checked against the time Process started, so parsing time counts
				// toward it.
				return (_timeLimit > 0) ? Environment.TickCount > (_timeStarted + _timeLimit) : false;
			}
		}
		/// <summary>
		/// Builds a dummy object name for an object search.
		/// </summary>
		/// <param name="domainName">Domain name.</param>
		/// <returns>Dummy object name bytes.</returns>
		private Utf8String BuildObjectNameForObjectSearch(string domainName)
		{
			// Produces "cn=users,dn=" followed by the domain name.
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("dn={0}" , domainName);
			string objectName = "cn=users,"+sb.ToString();

			return new Utf8String(objectName , true);
		}

		/// <summary>
		/// Builds a closing response.
		/// </summary>
		/// <param name="message">Client message.</param>
		/// <param name="application">Application to respond with.</param>
		/// <param name="result">Result of the request.</param>
		/// <returns>Bytes for the closing response.</returns>
		private byte[] BuildClosingResponse(ClientMessage message , LdapApplication application , ResultCode result)
		{
			// Keeps the request's BER class and encoding and changes only the application tag,
			// e.g. to SearchResultDone.
			ApplicationIdentifier newID = new ApplicationIdentifier(message.AppID.BerClass , message.AppID.BerEncoding , application);
			return ResponseHelper.BuildBasicResponse(message , newID , result);
		}

		/// <summary>
		/// Searches the accounts based on the search filter, and returns the result.
		/// </summary>
		/// <param name="maxEntries">Maximum number of entries to return.</param>
		/// <param name="filter">Search filter.</param>
		/// <param name="attributes">Attributes to return.</param>
		/// <returns>Search result entries.</returns>
		private ResultEntry[] SearchContacts(int maxEntries ,SearchFilter filter , AttributeList attributes)
		{
			ArrayList resultList = new ArrayList();			/// 回應清單

			/// 設定通訊錄分類
            ContactInfo[] contacts = TcpServerLib.LDAP.ZallaLio.DataProvider.GetAddressBook(emailAddress, addressBookName);
			foreach (ContactInfo contact in contacts)
			{
				try
				{
					// A maxEntries of 0 means no size limit; otherwise contacts past the limit are
					// still looped over but not tested.
					if (maxEntries == 0 || resultList.Count < maxEntries)
					{
						// The top-level Boolean operator comes from the filter type's name, with
						// And used when the name maps to no operator.
						Boolean.Operator defaultOperator = Boolean.ToBooleanOperator(filter.Type.ToString() , Boolean.Operator.And);
						// If anything throws while testing or building one contact, that contact
						// is skipped and the scan goes on.
						if (this.ApplyFilter(filter , defaultOperator , contact))
						{
							ResultEntry resultEntry = new ResultEntry(contact , attributes);
							resultList.Add(resultEntry);
						}
					}
				}
				catch (Exception)
				{
				}

				// Checked after every contact, so on timeout the entries found so far are still
				// returned.
				if (this.TimeIsUp)
					break;
			}

			return resultList.ToArray(typeof(ResultEntry)) as ResultEntry[];
		}

		/// <summary>
		/// Applies the filter to the contact.
		/// </summary>
		/// <param name="filter">Filter to apply.</param>
		/// <param name="op">Boolean logic operator.</param>
		/// <param name="contactInfo">Contact object.</param>
		/// <returns>True if they match, false otherwise.</returns>
		private bool ApplyFilter(SearchFilter filter , Boolean.Operator op , ContactInfo contactInfo)
		{
			ArrayList filterResults = new ArrayList();

			/// 該Filter含有Inner Filter
			if (filter.InnerFilters != null)
			{
				foreach (SearchFilter innerFilter in filter.InnerFilters)
				{
					// Every child is evaluated with the operator of this filter, and a child uses
					// that operator again to combine its own results.
					op = Boolean.ToBooleanOperator(filter.Type.ToString() , op);
					filterResults.Add(this.ApplyFilter(innerFilter , op , contactInfo));
				}
			}

			/// 優先Search Strings
			if (filter.SearchStrings != null)
			{
				switch (filter.Type)
				{
					case FilterType.Substrings:
						foreach (SearchString ss in filter.SearchStrings)
						{
							// A bare "*", "?" or " " value counts as a match without looking at
							// the contact.
							if (this.IsSpecialCharacter(ss))
							{
								filterResults.Add(true);
							}
							else
							{
								bool match = this.MatchContact(contactInfo , ss , ss.TargetType);
								filterResults.Add(match);
							}
						}
						break;

					case FilterType.Present:
						foreach (SearchString ss in filter.SearchStrings)
						{
							// Attributes the server does not support never count as present.
							bool match = (ss.SupportedByServer) ? this.MatchContact(contactInfo , ss , ss.TargetType) : false;
							filterResults.Add(match);
						}
						break;

					case FilterType.ApproxMatch:
						// Unsupported match types add no result for this filter; what
						// Debugging.BreakOrThrow does with the exception decides whether the
						// search continues.
						Debugging.BreakOrThrow(new NotSupportedException("FilterType.ApproxMatch"));
						break;

					case FilterType.EqualityMatch:
						foreach (SearchString ss in filter.SearchStrings)
						{
							bool match = this.MatchContact(contactInfo , ss , ss.TargetType);
							filterResults.Add(match);
						}
						break;

					case FilterType.ExtensibleMatch:
						Debugging.BreakOrThrow(new NotSupportedException("FilterType.ExtensibleMatch"));
						break;

					case FilterType.GreaterOrEqual:
						Debugging.BreakOrThrow(new NotSupportedException("FilterType.GreaterOrEqual"));
						break;

					case FilterType.LessOrEqual:
						Debugging.BreakOrThrow(new NotSupportedException("FilterType.LessOrEqual"));
						break;

					default:
						break;
				}
			}

			// All collected child and search-string results are combined with one operator, e.g.
			// And over {true, false} gives false.
			return Boolean.Evaluate(op , filterResults.ToArray(typeof(bool)) as bool[]);
		}

		private bool MatchContact(ContactInfo contactInfo , SearchString searchString , SearchString.Type targetType)
		{
			// An empty search value matches any contact.
			string searchThrough = searchString.Value.Value;
			if (searchThrough.Length == 0)
				return true;

			// Attribute names are compared in lower case; a name not handled below makes the
			// contact fail to match.
			string attribute = searchString.Name.Value.ToLowerInvariant();
			/// 搜尋郵件
			if (attribute == "mail" || attribute == "othermailbox")
			{
				if (this.Match(searchThrough , contactInfo.EmailAddress , targetType))
					return true;
			}
				/// 搜尋全名
			else if (attribute == "cn" || attribute == "commonname" || attribute == "displayname")
			{
				if (this.Match(searchThrough , contactInfo.Name.FullName , targetType))
					return true;
			}
				/// 搜尋姓
			else if (attribute == "sn" || attribute == "surname")
			{
				// A blank full name can never match a surname query.
				if (contactInfo.Name.FullName.Trim().Length == 0)
					return false;
				// With a comma the part before it is the surname. If that fails, the space split
				// below still runs, e.g. "John Smith" gives surname "Smith".
				string[] name = contactInfo.Name.FullName.Split(',');		// 中文名姓在前名在後，以逗號作為區隔 ex: 王, 小明
				if (name.Length == 2 && this.Match(searchThrough , name[0].Trim() , targetType))
				{
					return true;
				}
				else
				{
					// For the comma form the space split also runs when the comma test fails, e.g.
					// for "Wang, Xiaoming" the last word "Xiaoming" is then tried as a surname.
					name = contactInfo.Name.FullName.Split(' ');			// 英文姓在後
					if (name.Length > 1 && this.Match(searchThrough , name[name.Length - 1].Trim() , targetType))
						return true;
					else if (name.Length == 1 && this.Match(searchThrough , contactInfo.Name.FullName.Trim() , targetType))
						return true;
				}
			}
			else if (attribute == "givenname")
			{
				if (contactInfo.Name.FullName.Trim().Length == 0)
					return false;
				// The given name is the part after the comma, or else the first space-separated
				// word; for "Wang, Xiaoming" the name tried first is "Xiaoming".
				string[] name = contactInfo.Name.FullName.Split(',');		// 中文名姓在前名在後，以逗號作為區隔 ex: 王, 小明
				if (name.Length == 2 && this.Match(searchThrough , name[1].Trim() , targetType))					// 真正名字 ex: 小明
				{
					return true;
				}
				else
				{
					name = contactInfo.Name.FullName.Split(' ');
					if (name.Length > 1 && this.Match(searchThrough , name[0].Trim() , targetType))					// 英文名在前
						return true;
					else if (name.Length == 1 && this.Match(searchThrough , contactInfo.Name.FullName.Trim() , targetType))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Matches two string in a specified search string type.
		/// </summary>
		/// <param name="str">String to match.</param>
		/// <param name="target">Target string.</param>
		/// <param name="targetType">Search string type.</param>
		/// <returns>Whether they match or not.</returns>
		private bool Match(string str , string target , SearchString.Type targetType)
		{
			switch (targetType)
			{
				// All substring cases lower-case both sides with the invariant culture before
				// comparing.
				case SearchString.Type.LeadingSubstring:
					if (target.ToLowerInvariant().StartsWith(str.ToLowerInvariant()))
					{
						return true;
					}
					break;
				case SearchString.Type.AnySubstring:
					if (target.ToLowerInvariant().IndexOf(str.ToLowerInvariant()) >= 0)
					{
						return true;
					}
					break;
				case SearchString.Type.TrailingSubstring:
					if (target.ToLowerInvariant().EndsWith(str.ToLowerInvariant()))
					{
						return true;
					}
					break;
				case SearchString.Type.ExactMatch:
					/*以半型逗號作為半型空格來比對
					Ex: 「小明　,郭」可以用「郭　,小明」來搜尋，比對結果為符合	*/

					char[] seps = " ,".ToCharArray();
					// The parts are split once on spaces and then on commas, and either split can
					// succeed. For example "Smith John" matches the name "John Smith" because
					// every space-separated part of the query appears in the name.
					foreach (char spSeps in seps)
					{
						// approx match
						if (str.Length > 0 && str[0] == '~')
						{
							// A leading '~' asks for a sound-alike match: the rest of the query is
							// compared with each part of the target by SoundexHelper.
							SoundexHelper soundex = new SoundexHelper();
							string[] targets = target.Split(spSeps);
							foreach (string t in targets)
								if (soundex.AreSimilar(str.Substring(1, str.Length - 1).Trim(), t.Trim()))
									return true;
						}
						else
							if (Strings.ContainerContainsParts(target.Split(spSeps) , str.Split(spSeps) , true , true))
							return true;
					}
					// Reached when neither separator produced a match.
					break;
			}

			return false;
		}

		/// <summary>
		/// Indicates whether the search is for server object class.
		/// </summary>
		/// <param name="filter">Search filter.</param>
		/// <returns>True if it is, false otherwise.</returns>
		private bool IsServerObjectSearch(SearchFilter filter)
		{
			// Only a single search string on objectClass with no nested filters counts, and the
			// attribute name is compared in lower case.
			if (filter.InnerFilters == null && filter.SearchStrings != null && filter.SearchStrings.Length == 1 &&
				filter.SearchStrings[0].Name.Value.ToLowerInvariant() == "objectclass")
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Searches for server objects.
		/// </summary>
		/// <param name="maxEntries">Result size limit.</param>
		/// <param name="filter">Search filter.</param>
		/// <param name="attributes">Attributes to return.</param>
		/// <returns>Search results.</returns>
		private byte[] SearchServerObjects(int maxEntries , SearchFilter filter , AttributeList attributes)
		{
			// Builds a fixed attribute set of objectClass with the values inetOrgPerson and
			// dcObject, wrapped in an outer sequence.
			ArrayList values = new ArrayList();
			/// 底增加設定值:Object Class
			values.Add(new Utf8String("inetOrgPerson" , true));
			values.Add(new Utf8String("dcObject" , true));

			Sequence szObjectClass = new Sequence();
			szObjectClass.Add(new Utf8String("objectClass" , true));
			szObjectClass.Add(new SetOfUtf8Strings(values.ToArray(typeof(Utf8String)) as Utf8String[]));

			Sequence innerSequence = new Sequence();
			innerSequence.Add(szObjectClass);

			return innerSequence.AllBytes;
		}

		/// <summary>
		/// Reads a base object.
		/// </summary>
		/// <param name="BaseObject">Base object value.</param>
		/// <param name="userName">User name result.</param>
		/// <param name="domain">Domain result.</param>
		/// <returns>true if the user and domain were found in the object.</returns>
		private bool ReadBaseObject(string BaseObject , out string userName , out string domain)
		{
			// Both outputs start empty, so a false return always leaves them empty or partly
			// filled.
			userName = string.Empty;
			domain = string.Empty;

			string[] entries = BaseObject.Split(',');
			// At least two comma-separated entries are needed, so a base object holding only
			// mail=... is not treated as a specific user.
			if (entries.Length < 2)
				return false;

			foreach (string entry in entries)
			{
				string[] keyValue = entry.Split('=');		// Ex: dc=dev
				if (keyValue.Length == 2)
				{
					string key = keyValue[0].Trim();
					// Quotes are removed from values, so mail="a@b" and mail=a@b are read the
					// same.
					string value = keyValue[1].Replace("\"" , string.Empty).Trim();

					if (key.ToLowerInvariant() == "dc")
					{
						// dc and mail can both set the domain, and whichever entry comes later
						// wins. Only the dc value is lower-cased.
						domain = value.ToLowerInvariant();
					}
					else if (key.ToLowerInvariant() == "mail")
					{
						string[] addr = value.Split('@');
						// Only a value with exactly one '@' gives a user name and a domain.
						if (addr.Length == 2)
						{
							userName = addr[0];
							domain = addr[1];
						}
					}
				}
			}

			if (userName.Length > 0 && domain.Length > 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// 搜尋特定帳號資訊
		/// </summary>
		/// <param name="domainName">Domain</param>
		/// <param name="userName">User Name</param>
		/// <param name="contactInfo">Result</param>
		private bool SearchContact(string domainName , string userName , out ContactInfo contactInfo)
		{
            // The address book is loaded again on every call and matches the same book that
            // SearchContacts reads.
            ContactInfo[] contacts = TcpServerLib.LDAP.ZallaLio.DataProvider.GetAddressBook(emailAddress, addressBookName);
			// The comparison is on the trimmed, lower-cased full address, and the first contact
			// that matches is returned.
			string searchFor = string.Format("{0}@{1}" , userName.Trim() , domainName.Trim()).ToLowerInvariant();
			contactInfo = null;
            foreach (ContactInfo contact in contacts)
			{
				if (contact.EmailAddress.Trim().ToLowerInvariant() == searchFor)
				{
					contactInfo = contact;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Indicates whether the passed in character is a special character
		/// </summary>
		private bool IsSpecialCharacter(SearchString ss)
		{
			// The value must equal one of these characters exactly; a longer value that contains
			// one of them does not count.
			string specialChars = "*? ";
			foreach (char spChar in specialChars)
				if (ss.Value.Value == spChar.ToString())
					return true;
			return false;
		}

		#endregion

	}
}
