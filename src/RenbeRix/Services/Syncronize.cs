/*
 * Exposes an ASP.NET web service through which a sync client logs in, checks a per-domain license,
 * counts items, and exchanges contacts, calendar events and tasks with the server store via
 * RemoteWrapper. Most web methods log in again with the supplied user name and password and report
 * through a result struct: ResultCode 0 on success, -1 when RemoteWrapper.Login returns
 * UserData.Empty, and mostly -2 carrying a caught exception's message. Items travel as parallel
 * key and value string arrays whose values are encoded with CommonTextConverter. They are
 * converted into the private ContactItem, CalendarItem or TaskItem shapes, and from there into
 * store types. List methods return guid and hash pairs so a client can compare them with its own
 * hashes, and calendar and task writes load the whole collection, change it in memory and write
 * all of it back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.Services;

using System.Text;
using System.Globalization;

using EvbeDex.Common.Text;
using EvbeDex.Common;
using System.Reflection;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.Sharing;

using EvbeDex.Standards.Calendaring;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;
using CalendarData = ZallaLio.Config.Calendaring.CalendarData;
using CalendarEventData = ZallaLio.Config.Calendaring.CalendarEventData;
using TaskData = EvbeDex.ZallaLio.MailStore.TaskData;
using TaskEventData = EvbeDex.ZallaLio.MailStore.TaskEventData;

namespace RenbeRix.Services {
	/// <summary>
	/// The only instance field is the designer container, so nothing is carried between requests;
	/// each web method authenticates on its own and callers need no particular call order.
	/// </summary>
	public class Syncronize : System.Web.Services.WebService {
		public Syncronize() {
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		/// <summary>
		/// Called from the constructor and does nothing; it exists so the web services designer has
		/// a method to generate code into.
		/// </summary>
		private void InitializeComponent() {
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The container is disposed only on an explicit dispose and only if one was ever
			// created, while base.Dispose runs in every case.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		#region Structs
		/// <summary>
		/// Flat, all-string shape of a contact that sits between the wire key/value arrays and
		/// ContactData. Every field starts empty, but ConvertContactDataToItem copies store values
		/// over them as they are, which is why ExContact still maps null to an empty string.
		/// </summary>
		private class ContactItem {
			public string displayName = string.Empty;
			public string email = string.Empty;
			public string title = string.Empty;
			public string firstName = string.Empty;
			public string middleName = string.Empty;
			public string lastName = string.Empty;
			public string suffix = string.Empty;
			/// <summary>
			/// Filled from ContactData.fullName when reading, but ConvertContactItemToData never
			/// writes it back.
			/// </summary>
			public string fullName = string.Empty;
			public string jobTitle = string.Empty;
			public string companyName = string.Empty;
			public string companyDepartment = string.Empty;
			public string companyOffice = string.Empty;
			public string companyFax = string.Empty;
			public string companyUrl = string.Empty;
			public string busStreet = string.Empty;
			public string busZip = string.Empty;
			public string busCity = string.Empty;
			public string busState = string.Empty;
			public string busCountry = string.Empty;
			public string busPhone = string.Empty;
			public string busIpPhone = string.Empty;
			public string busPager = string.Empty;
			public string homeStreet = string.Empty;
			public string homeZip = string.Empty;
			public string homeCity = string.Empty;
			public string homeState = string.Empty;
			public string homeCountry = string.Empty;
			public string homePhone = string.Empty;
			public string homeFax = string.Empty;
			public string mobilePhone = string.Empty;
			public string webPage = string.Empty;
			public string instantMessenger = string.Empty;
			public string birthDay = string.Empty;
			public string additionalInfo = string.Empty;
			/// <summary>
			/// Holds categories as one comma-joined string: ConvertContactItemToData splits it on
			/// ',' and ConvertContactDataToItem joins the store array with ','.
			/// </summary>
			public string categories = string.Empty;
			/// <summary>
			/// Key used by DeleteContact and GetContact and reported in RequestContactList;
			/// GetHashString leaves it out, so the hash reflects content only.
			/// </summary>
			public string guid = string.Empty;
		} // End Class

		/// <summary>
		/// Flat shape of one iCalendar event, with recurrence spread over flags and integers so it
		/// fits the key/value wire format built by ExCalendar.
		/// </summary>
		private class CalendarItem {
			/// <summary>
			/// Attendee addresses with any leading "MAILTO:" removed; ConvertCalendarItemToData
			/// adds the prefix back.
			/// </summary>
			public string[] invities;
			/// <summary>
			/// Excluded occurrence dates as invariant-culture strings; each is parsed back with the
			/// invariant culture and tagged "UTC".
			/// </summary>
			public string[] exludeddates;
			public string subject = string.Empty;
			public string categories = string.Empty;
			public string location = string.Empty;
			public string description = string.Empty;
			/// <summary>
			/// Start and end are invariant-culture date strings; EventToCalendarItem produces them
			/// from the stored dates and the user's current time zone bias.
			/// </summary>
			public string startDate = string.Empty;
			public string endDate = string.Empty;
			/// <summary>
			/// Minutes before the start: a relative alarm trigger of minus 15 minutes becomes 15,
			/// and 0 means no relative alarm was found.
			/// </summary>
			public int reminder;
			public string guid = string.Empty;
			/// <summary>
			/// When read from an event, at most one of daily, weekly, monthly and yearly is true.
			/// When written back, each true flag is applied in that order, so the last true one
			/// sets the frequency.
			/// </summary>
			public bool recurring;
			public bool daily;
			public bool weekly;
			public bool monthly;
			public bool yearly;
			public string until = string.Empty;
			/// <summary>
			/// Month number of a yearly rule; EventToCalendarItem sets it only while reading
			/// nth-weekday rules and falls back to 1 when the rule has no months.
			/// </summary>
			public int monthyear;
			public int interval;
			public int occurrences;
			public int dayofmonth;
			/// <summary>
			/// Weekday bitmask with Sunday 1, Monday 2, Tuesday 4, Wednesday 8, Thursday 16, Friday
			/// 32 and Saturday 64; for example, Monday plus Wednesday is 2|8 = 10.
			/// </summary>
			public int daysofweek;
			/// <summary>
			/// Occurrence number taken from the rule's XthDay entries, such as the second Tuesday;
			/// 0 means there is no nth-weekday part.
			/// </summary>
			public int nthday;
			/// <summary>
			/// Only the first SetPos value of the rule is carried; 0 means none.
			/// </summary>
			public int setpos;
		} // End Class

		/// <summary>
		/// All-string shape of a task. priority and percentComplete must hold integer text, because
		/// ConvertTaskItemToData runs int.Parse on them.
		/// </summary>
		private class TaskItem {
			public string categories = string.Empty;
			public string subject = string.Empty;
			public string startDate = string.Empty;
			public string dueDate = string.Empty;
			/// <summary>
			/// Relative alarm offset as TimeSpan text, or empty when the task has no alarm.
			/// </summary>
			public string reminder = string.Empty;
			/// <summary>
			/// ConvertTaskItemToData recognises only "NeedsAction", "InProcess" and "Completed";
			/// any other text maps to the not-started status.
			/// </summary>
			public string status = string.Empty;
			public string priority = string.Empty;
			public string percentComplete = string.Empty;
			public string description = string.Empty;
			public string guid = string.Empty;
		} // End Class
		#endregion

		#region Web Services
		/// <summary>
		/// Reports only whether the credentials log in; no other state is read or changed.
		/// </summary>
		[WebMethod(Description="Returns true or false depending on if the login and password is correct")]
		public GenericResult Login(string AuthUserName, string AuthPassword) {
			GenericResult ret = new GenericResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			// Comparing against UserData.Empty is how every method here detects a failed login.
			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				ret.Message = "Success";
			}

			return ret;
		} // End WebMethod Login
		
		[WebMethod(Description="Returns the version of ZallaLio")]
		public string VersionNumber() {
			return System.Reflection.Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
		} // End WebMethod VersionNumber

		/// <summary>
		/// ResultCode values: -1 login failed, -2 user name not of the form name@domain, -3 no
		/// license for the product, -4 matching trial license expired, -5 matching paid license
		/// expired.
		/// </summary>
		[WebMethod(Description="Returns true or false depending on if the domain has a license key for the Sync Tool")]
		public LicenseResult IsLicensed(string AuthUserName, string AuthPassword, string productID, string versionNumber) {
			LicenseResult ret = new LicenseResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = false;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				string[] emailcomponents = AuthUserName.Split('@');

				if(emailcomponents.Length != 2) {
					ret.ResultCode = -2;
					ret.Message = "Invalid email address";
					ret.Result = false;

					return ret;
				}

				string domainName = emailcomponents[1];

				DomainSettingsData domainData = RemoteWrapper.GetDomainSettings(USER, domainName);
				bool isExpired = false;
				bool isTrial = false;
				// The first matching license that has not expired returns success at once. An
				// expired match only records flags and the loop continues, so a later valid key
				// for the same product still wins, and isTrial reflects the last expired match
				// seen.
				foreach(SyncToolLicense lic in domainData.syncLicense) {
					EvbeDex.Licensing.License L = new EvbeDex.Licensing.License(lic.ActivationKey);
					// Product IDs are compared without regard to case, using ToUpper.
					// A key that does not verify names no product (null): no productID matches it.
					if(L.MasterProductName != null && L.MasterProductName.ToUpper() == productID.ToUpper()) {
						// Expiry is compared with local server time, not UTC.
						if(lic.Expiration < DateTime.Now) {
							isTrial = lic.Trial;
							isExpired = true;
							continue;
						} else {
							ret.Result = true;
							// The expiration is formatted with the invariant culture so the client
							// can parse it whatever the server's locale is.
							ret.Expiration = lic.Expiration.ToString(System.Globalization.CultureInfo.InvariantCulture);
							ret.Trial = lic.Trial;
							ret.UserMessage = String.Empty;
							ret.Message = "Success";

							return ret;
						}
					}
				}

				// Reached only when no matching license is still valid: an expired match reports
				// -4 or -5 depending on its trial flag, and no match at all falls through to -3.
				if(isExpired) {
					if(isTrial) {
						ret.Trial = true;
						ret.ResultCode = -4;
						ret.Message = "Trial has expired";
						ret.Result = false;
						return ret;
					} else {
						ret.Trial = false;
						ret.ResultCode = -5;
						ret.Message = "License has expired";
						ret.Result = false;
						return ret;
					}
				}

				ret.ResultCode = -3;
				ret.Message = "Domain is not licensed";
				ret.Result = false;
				return ret;
			}
			// Only the login-failure branch gets here, since every path through the else block
			// returns on its own.
			return ret;
		} // End WebMethod IsLicensed
		#endregion

		#region Count All Items
		/// <summary>
		/// Has no try/catch, so an exception from RemoteWrapper is not turned into ResultCode -2
		/// and escapes the web method instead.
		/// </summary>
		[WebMethod(Description="Returns a count of each type of item")]
		public CountResult GetItemCount(string AuthUserName, string AuthPassword) {
			CountResult ret = new CountResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				ContactData[] addressBook;
				ContactGroupData[] groups;
				ContactGroupData mailingList;
				// Reads the address book keyed by the user's own email address; groups and
				// mailingList are fetched but not counted.
				RemoteWrapper.GetAddressBook(USER, USER.EmailAddress, out addressBook, out groups, out mailingList);

				ret.ContactCount = addressBook.Length;

				CalendarData calendar  = RemoteWrapper.GetCalendarEvents(USER, USER.domain, USER.userName, "");
				// Counts stored calendar entries, whereas RequestCalendarList lists each event
				// inside every parsed entry, so the two numbers can differ when one entry holds
				// several events.
				ret.CalendarCount = calendar.Events.Count;

				TaskData tasks = RemoteWrapper.GetTasks(USER, USER.domain, USER.userName, "");
				ret.TaskCount = tasks.Events.Count;

				ret.Message = "Success";
			}

			return ret;
		} // End WebMethod GetItemCount
		#endregion

		#region Contacts
		/// <summary>
		/// Any failure from the store, for example for an unknown guid, comes back as ResultCode -2
		/// with the exception's message.
		/// </summary>
		[WebMethod(Description="Deletes a contact from zallalio")]
		public GenericResult DeleteContact(string AuthUserName, string AuthPassword, string guid) {
			GenericResult ret = new GenericResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					RemoteWrapper.DeleteContactFromAddressBook(USER, USER.EmailAddress, guid);
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web DeleteContact

		/// <summary>
		/// Decodes the wire item, maps it to ContactData, merges any new categories into the user's
		/// category list, stores the contact and returns the hash of the decoded item.
		/// </summary>
		[WebMethod(Description="Adds a contact to ZallaLio")]
		public AddContactResult AddContact(string AuthUserName, string AuthPassword, ExContactItem item) {
			AddContactResult ret = new AddContactResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					ContactItem item2 = UnExContact(item);

					ContactData c = ConvertContactItemToData(item2);

					// Keys are trimmed and lower-cased and values keep the trimmed spelling.
					// Existing categories go in first, so a contact category "work " does not
					// replace an existing "Work" and does not mark the list dirty.
					Hashtable Categories = new Hashtable();
					string[] GlobalCategories = RemoteWrapper.GetUsersCategories(USER, USER.EmailAddress);
					foreach(string Cat in GlobalCategories)
						Categories[Cat.Trim().ToLower()] = Cat.Trim();

					bool Dirty = false;
					foreach(string Cat in c.categories) {
						// The length check skips empty entries, such as the one Split(',')
						// produces from "a,,b" or from an empty categories string.
						if((Cat.Trim().Length >= 1) && (!Categories.ContainsKey(Cat.Trim().ToLower()))) {
							Dirty = true;
							Categories[Cat.Trim().ToLower()] = Cat.Trim();
						}
					}

					// The category list is written back only when something was added; it is
					// rebuilt from the hashtable values, so its original order is not kept.
					if(Dirty) {
						ArrayList CatList = new ArrayList(Categories.Values);
						RemoteWrapper.SetUsersCategories(USER, USER.EmailAddress, CatList.ToArray(typeof(string)) as string[]);
					}

					RemoteWrapper.AddContactToAddressBook(USER, USER.EmailAddress, c);

					// Uses the same GetHashString that RequestContactList and GetContact apply to
					// stored contacts, so the client can later compare this value with those
					// lists.
					ret.Hash = GetHashString(item2);

					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web AddContact

		/// <summary>
		/// Gives the client one guid and hash per contact, so it can find changed, new or removed
		/// contacts without downloading each one.
		/// </summary>
		[WebMethod(Description="Returns a list of guids and their hashes corresponding to all contacts")]
		public ContactListRequest RequestContactList(string AuthUserName, string AuthPassword) {
			ContactListRequest ret = new ContactListRequest();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					ContactData[] addressBook;
					ContactGroupData[] groups;
					ContactGroupData mailingList;
					RemoteWrapper.GetAddressBook(USER, USER.EmailAddress, out addressBook, out groups, out mailingList);

					ArrayList contactList = new ArrayList();
					foreach(ContactData c in addressBook) {
						ContactMetaInfo a;
						a.Guid = c.guid;
						a.Hash = GetHashString(ConvertContactDataToItem(c));
						contactList.Add(a);
					}
					ret.List = contactList.ToArray(typeof(ContactMetaInfo)) as ContactMetaInfo[];
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End WebMethod RequestContactList

		/// <summary>
		/// Has no WebMethod attribute, so ASP.NET does not expose it as an operation. It differs
		/// from the overload above only by reading the address book named by OwnerUsername instead
		/// of the logged-in user's own.
		/// </summary>
		public ContactListRequest RequestContactList(string AuthUserName, string AuthPassword, string OwnerUsername) {
			ContactListRequest ret = new ContactListRequest();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					ContactData[] addressBook;
					ContactGroupData[] groups;
					ContactGroupData mailingList;
					RemoteWrapper.GetAddressBook(USER, OwnerUsername, out addressBook, out groups, out mailingList);

					ArrayList contactList = new ArrayList();
					foreach(ContactData c in addressBook) {
						ContactMetaInfo a;
						a.Guid = c.guid;
						a.Hash = GetHashString(ConvertContactDataToItem(c));
						contactList.Add(a);
					}
					ret.List = contactList.ToArray(typeof(ContactMetaInfo)) as ContactMetaInfo[];
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End RequestContactList

		/// <summary>
		/// The encoded contact and the hash come from the same ContactItem, so the hash equals the
		/// one RequestContactList reports for this guid.
		/// </summary>
		[WebMethod(Description="Returns a contact based on guid")]
		public GetContactResult GetContact(string AuthUserName, string AuthPassword, string guid) {
			GetContactResult ret = new GetContactResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					ContactData c = RemoteWrapper.GetContactFromAddressBook(USER, USER.EmailAddress, guid);
					ContactItem d = ConvertContactDataToItem(c);
					ret.ExContact = ExContact(d);
					ret.Hash = GetHashString(d);
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End WebMethod GetContact

		/// <summary>
		/// Builds the wire form as two parallel arrays, 36 keys in ContactItem field order with
		/// values in the same positions, so key[i] names val[i].
		/// </summary>
		private ExContactItem ExContact(ContactItem item) {
			ArrayList keys = new ArrayList();
			ArrayList vals = new ArrayList();
			keys.Add("displayName"); 			vals.Add(item.displayName);
			keys.Add("email"); 			vals.Add(item.email);
			keys.Add("title"); 			vals.Add(item.title);
			keys.Add("firstName"); 			vals.Add(item.firstName);
			keys.Add("middleName"); 			vals.Add(item.middleName);
			keys.Add("lastName"); 			vals.Add(item.lastName);
			keys.Add("suffix"); 			vals.Add(item.suffix);
			keys.Add("fullName"); 			vals.Add(item.fullName);
			keys.Add("jobTitle"); 			vals.Add(item.jobTitle);
			keys.Add("companyName"); 			vals.Add(item.companyName);
			keys.Add("companyDepartment"); 			vals.Add(item.companyDepartment);
			keys.Add("companyOffice"); 			vals.Add(item.companyOffice);
			keys.Add("companyFax"); 			vals.Add(item.companyFax);
			keys.Add("companyUrl"); 			vals.Add(item.companyUrl);
			keys.Add("busStreet"); 			vals.Add(item.busStreet);
			keys.Add("busZip"); 			vals.Add(item.busZip);
			keys.Add("busCity"); 			vals.Add(item.busCity);
			keys.Add("busState"); 			vals.Add(item.busState);
			keys.Add("busCountry"); 			vals.Add(item.busCountry);
			keys.Add("busPhone"); 			vals.Add(item.busPhone);
			keys.Add("busIpPhone"); 			vals.Add(item.busIpPhone);
			keys.Add("busPager"); 			vals.Add(item.busPager);
			keys.Add("homeStreet"); 			vals.Add(item.homeStreet);
			keys.Add("homeZip"); 			vals.Add(item.homeZip);
			keys.Add("homeCity"); 			vals.Add(item.homeCity);
			keys.Add("homeState"); 			vals.Add(item.homeState);
			keys.Add("homeCountry"); 			vals.Add(item.homeCountry);
			keys.Add("homePhone"); 			vals.Add(item.homePhone);
			keys.Add("homeFax"); 			vals.Add(item.homeFax);
			keys.Add("mobilePhone"); 			vals.Add(item.mobilePhone);
			keys.Add("webPage"); 			vals.Add(item.webPage);
			keys.Add("instantMessenger"); 			vals.Add(item.instantMessenger);
			keys.Add("birthDay"); 			vals.Add(item.birthDay);
			keys.Add("additionalInfo"); 			vals.Add(item.additionalInfo);
			keys.Add("categories"); 			vals.Add(item.categories);
			keys.Add("guid"); 			vals.Add(item.guid);

			// Nulls become empty strings and every value is trimmed before encoding, so leading
			// and trailing whitespace never reaches the client.
			for(int i = 0; i < vals.Count; i++) {
				string meg = (string)vals[i] ?? string.Empty;
				vals[i] = CommonTextConverter.base64Encode(meg.Trim());
			}

			ExContactItem ret = new ExContactItem();
			ret.key = keys.ToArray(typeof(string)) as string[];
			ret.val = vals.ToArray(typeof(string)) as string[];
			return ret;
		} // End ExContact

		/// <summary>
		/// Walks the pairs by index and stops at the shorter array. Unknown keys are ignored and a
		/// repeated key lets the later value win.
		/// </summary>
		private ContactItem UnExContact(ExContactItem item) {
			ContactItem ret = new ContactItem();
			for(int i = 0; i < item.key.Length; i++) {
				if(item.val.Length <= i) break;

				string key = item.key[i];
				string val = CommonTextConverter.base64Decode(item.val[i]);

				// An empty decoded value leaves the field at its empty default, so sending an
				// empty value and leaving the key out have the same effect.
				if(val == String.Empty) continue;

				switch(key) {
					case "displayName": 		ret.displayName = val; break;
					case "email": 		ret.email = val; break;
					case "title": 		ret.title = val; break;
					case "firstName": 		ret.firstName = val; break;
					case "middleName": 		ret.middleName = val; break;
					case "lastName": 		ret.lastName = val; break;
					case "suffix": 		ret.suffix = val; break;
					case "fullName": 		ret.fullName = val; break;
					case "jobTitle": 		ret.jobTitle = val; break;
					case "companyName": 		ret.companyName = val; break;
					case "companyDepartment": 		ret.companyDepartment = val; break;
					case "companyOffice": 		ret.companyOffice = val; break;
					case "companyFax": 		ret.companyFax = val; break;
					case "companyUrl": 		ret.companyUrl = val; break;
					case "busStreet": 		ret.busStreet = val; break;
					case "busZip": 		ret.busZip = val; break;
					case "busCity": 		ret.busCity = val; break;
					case "busState": 		ret.busState = val; break;
					case "busCountry": 		ret.busCountry = val; break;
					case "busPhone": 		ret.busPhone = val; break;
					case "busIpPhone": 		ret.busIpPhone = val; break;
					case "busPager": 		ret.busPager = val; break;
					case "homeStreet": 		ret.homeStreet = val; break;
					case "homeZip": 		ret.homeZip = val; break;
					case "homeCity": 		ret.homeCity = val; break;
					case "homeState": 		ret.homeState = val; break;
					case "homeCountry": 		ret.homeCountry = val; break;
					case "homePhone": 		ret.homePhone = val; break;
					case "homeFax": 		ret.homeFax = val; break;
					case "mobilePhone": 		ret.mobilePhone = val; break;
					case "webPage": 		ret.webPage = val; break;
					case "instantMessenger": 		ret.instantMessenger = val; break;
					case "birthDay": 		ret.birthDay = val; break;
					case "additionalInfo": 		ret.additionalInfo = val; break;
					case "categories": 		ret.categories = val; break;
					case "guid": 		ret.guid = val; break;
				}
			}

			return ret;
		} // End UnExContact

		/// <summary>
		/// Maps the flat item onto ContactData field by field, renaming where the store uses other
		/// names, for example displayName to DisplayAs and homeFax to PersonalFax.
		/// </summary>
		private ContactData ConvertContactItemToData(ContactItem ci) {
			ContactData ret = new ContactData();
			ret.guid = ci.guid;
			ret.AdditionalInfo = ci.additionalInfo;
			ret.birthDate = ci.birthDay;
			ret.busCity = ci.busCity;
			ret.busCountry = ci.busCountry;
			ret.BusinessIpPhone = ci.busIpPhone;
			ret.BusinessPager = ci.busPager;
			ret.busPhone = ci.busPhone;
			ret.busState = ci.busState;
			ret.busStreet = ci.busStreet;
			ret.busZip = ci.busZip;
			ret.CompanyDepartment = ci.companyDepartment;
			ret.CompanyFax = ci.companyFax;
			ret.company = ci.companyName;
			ret.CompanyOffice = ci.companyOffice;
			ret.CompanyUrl = ci.companyUrl;
			ret.DisplayAs = ci.displayName;
			ret.email = ci.email;
			ret.FirstName = ci.firstName;
			// fullName is made from the name parts set here.
			ret.homeCity = ci.homeCity;
			ret.homeCountry = ci.homeCountry;
			ret.PersonalFax = ci.homeFax;
			ret.homePhone = ci.homePhone;
			ret.homeState = ci.homeState;
			ret.homeStreet = ci.homeStreet;
			ret.homeZip = ci.homeZip;
			ret.im = ci.instantMessenger;
			ret.jobTitle = ci.jobTitle;
			ret.LastName = ci.lastName;
			ret.MiddleName = ci.middleName;
			ret.mobilePhone = ci.mobilePhone;
			ret.Suffix = ci.suffix;
			ret.Title = ci.title;
			ret.webPage = ci.webPage;
			// Split keeps surrounding spaces and empty parts: "Work, Home" gives "Work" and "
			// Home", and AddContact trims each entry before comparing.
			ret.categories = ci.categories.Split(',');
			return ret;
		} // End ConvertContactItemToData

		/// <summary>
		/// The reverse of ConvertContactItemToData, plus fullName; store values are copied as they
		/// are, including nulls.
		/// </summary>
		private ContactItem ConvertContactDataToItem(ContactData cd) {
			ContactItem ret = new ContactItem();
			ret.guid = cd.guid;
			ret.additionalInfo = cd.AdditionalInfo;
			ret.birthDay = cd.birthDate;
			ret.busCity = cd.busCity;
			ret.busCountry = cd.busCountry;
			ret.busIpPhone = cd.BusinessIpPhone;
			ret.busPager = cd.BusinessPager;
			ret.busPhone = cd.busPhone;
			ret.busState = cd.busState;
			ret.busStreet = cd.busStreet;
			ret.busZip = cd.busZip;
			ret.companyDepartment = cd.CompanyDepartment;
			ret.companyFax = cd.CompanyFax;
			ret.companyName = cd.company;
			ret.companyOffice = cd.CompanyOffice;
			ret.companyUrl = cd.CompanyUrl;
			ret.displayName = cd.DisplayAs;
			ret.email = cd.email;
			ret.firstName = cd.FirstName;
			ret.fullName = cd.fullName;
			ret.homeCity = cd.homeCity;
			ret.homeCountry = cd.homeCountry;
			ret.homeFax = cd.PersonalFax;
			ret.homePhone = cd.homePhone;
			ret.homeState = cd.homeState;
			ret.homeStreet = cd.homeStreet;
			ret.homeZip = cd.homeZip;
			ret.instantMessenger = cd.im;
			ret.jobTitle = cd.jobTitle;
			ret.lastName = cd.LastName;
			ret.middleName = cd.MiddleName;
			ret.mobilePhone = cd.mobilePhone;
			ret.suffix = cd.Suffix;
			ret.title = cd.Title;
			ret.webPage = cd.webPage;
			ret.categories = String.Join(",", cd.categories);
			return ret;
		} // End ConvertContactDataToItem

		/// <summary>
		/// Concatenates the content fields in a fixed order with no separators and hashes the
		/// result with TextHelper.HashString. guid is left out, and changing the order or the set
		/// of fields changes every hash, so clients would see all contacts as modified.
		/// </summary>
		private string GetHashString(ContactItem ci) {
			StringBuilder sb = new StringBuilder();
			sb.Append(ci.displayName);
			sb.Append(ci.email);
			sb.Append(ci.title);
			sb.Append(ci.firstName);
			sb.Append(ci.middleName);
			sb.Append(ci.lastName);
			sb.Append(ci.suffix);
			sb.Append(ci.fullName);
			sb.Append(ci.jobTitle);
			sb.Append(ci.companyName);
			sb.Append(ci.companyDepartment);
			sb.Append(ci.companyOffice);
			sb.Append(ci.companyFax);
			sb.Append(ci.companyUrl);
			sb.Append(ci.busStreet);
			sb.Append(ci.busZip);
			sb.Append(ci.busCity);
			sb.Append(ci.busState);
			sb.Append(ci.busCountry);
			sb.Append(ci.busPhone);
			sb.Append(ci.busIpPhone);
			sb.Append(ci.busPager);
			sb.Append(ci.homeStreet);
			sb.Append(ci.homeZip);
			sb.Append(ci.homeCity);
			sb.Append(ci.homeState);
			sb.Append(ci.homeCountry);
			sb.Append(ci.homePhone);
			sb.Append(ci.homeFax);
			sb.Append(ci.mobilePhone);
			sb.Append(ci.webPage);
			sb.Append(ci.instantMessenger);
			sb.Append(ci.additionalInfo);
			sb.Append(ci.categories);
			sb.Append(ci.birthDay.ToString());
			return TextHelper.HashString(sb.ToString()).ToString();
		} // End GetHashString
		#endregion

		#region Calendar
		/// <summary>
		/// Finds the stored entry whose UID equals guid, parses its iCalendar data and returns the
		/// event inside that carries the same UID.
		/// </summary>
		[WebMethod(Description="Returns a calendar based on guid")]
		public GetCalendarResult GetCalendar(string AuthUserName, string AuthPassword, string guid) {
			GetCalendarResult ret = new GetCalendarResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					CalendarData calendar  = RemoteWrapper.GetCalendarEvents(USER, USER.domain, USER.userName, "");
					foreach(CalendarEventData evt in calendar.Events) {
						if(evt.UID == guid) {
							VCalendar cal = VCalendar.Parse(evt.Data);
							foreach(Event ev in cal.EventList) {
								if(ev.UID == guid) {
									CalendarItem d = EventToCalendarItem(cal, ev, USER);
									ret.ExCalendar = ExCalendar(d);
									ret.Hash = HashCalendarItem(d);
									ret.Message = "Success";
									// Returns on the first match. If nothing matches, ret keeps
									// Result true and ResultCode 0 with an empty Message and no
									// ExCalendar.
									return ret;
								}
							}
						}
					}

				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web GetCalendar

		/// <summary>
		/// Each stored entry may hold several events, so one guid and hash pair is produced per
		/// event inside each parsed calendar, not per stored entry.
		/// </summary>
		[WebMethod(Description="Returns a list of guids and their hashes corresponding to all calendar events")]
		public CalendarListRequest RequestCalendarList(string AuthUserName, string AuthPassword) {
			CalendarListRequest ret = new CalendarListRequest();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					CalendarData calendar = RemoteWrapper.GetCalendarEvents(USER, USER.domain, USER.userName, "");

					ArrayList ciList = new ArrayList();
					// The VCalendar objects come from calendar.ParsedEvents, unlike
					// RequestTaskList, which calls ParseAllEvents before reading its list.
					ArrayList events = calendar.ParsedEvents;
					foreach(VCalendar cal in events) {
						foreach(Event evt in cal.EventList) {
							CalendarMetaInfo a;
							CalendarItem b = EventToCalendarItem(cal, evt, USER);
							a.Guid = b.guid;
							a.Hash = HashCalendarItem(b);
							ciList.Add(a);
						}
					}
					ret.List = ciList.ToArray(typeof(CalendarMetaInfo)) as CalendarMetaInfo[];
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End WebMethod RequestCalendarList

		/// <summary>
		/// Removes only the first stored entry whose UID matches. The calendar is written back and
		/// "Success" reported even when no entry matched.
		/// </summary>
		[WebMethod(Description="Deletes a calendar from zallalio")]
		public GenericResult DeleteCalendar(string AuthUserName, string AuthPassword, string guid) {
			GenericResult ret = new GenericResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					CalendarData calendar  = RemoteWrapper.GetCalendarEvents(USER, USER.domain, USER.userName, "");

					foreach(CalendarEventData evt in calendar.Events) {
						if(evt.UID == guid) {
							calendar.Events.Remove(evt);
							// Leaving right after Remove keeps the loop from going on over the
							// collection it has just changed.
							break;
						}
					}
					RemoteWrapper.UpdateCalendarEvents(USER, USER.domain, USER.userName, "", calendar);

					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web DeleteCalendar

		/// <summary>
		/// Wraps the decoded event in a new VCalendar with method PUBLISH and appends it as a new
		/// stored entry under the item's guid; an existing entry with the same UID is not removed
		/// first.
		/// </summary>
		[WebMethod(Description="Adds a calendar to ZallaLio")]
		public AddCalendarResult AddCalendar(string AuthUserName, string AuthPassword, ExCalendarItem item) {
			AddCalendarResult ret = new AddCalendarResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					CalendarData calendar  = RemoteWrapper.GetCalendarEvents(USER, USER.domain, USER.userName, "");

					VCalendar evt = new VCalendar();
					CalendarEventData z = new CalendarEventData();

					CalendarItem ci = UnExCalendar(item);
					Event ez = ConvertCalendarItemToData(ci, USER);

					evt.EventList.Add(ez);
					evt.Method = MethodTypes.PUBLISH;
					z.Data = evt.ToString();
					z.UID = ci.guid;

					calendar.Events.Add(z);
					RemoteWrapper.UpdateCalendarEvents(USER, USER.domain, USER.userName, "", calendar);
					// The hash comes from the built event converted back through
					// EventToCalendarItem, the same path RequestCalendarList uses for stored
					// events, rather than from the client's raw values.
					ret.Hash = HashCalendarItem(EventToCalendarItem(evt, ez, USER));
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web AddCalendar

		/// <summary>
		/// Flattens one event of a parsed VCalendar into a CalendarItem, shifting dates by the
		/// user's current time zone bias, encoding weekdays as a bitmask and reading the first
		/// alarm as minutes.
		/// </summary>
		private CalendarItem EventToCalendarItem(VCalendar vc, Event evt, UserData USER) {
			#region Timezone Adjustment
			// This is where we adjust all the dates to local time
			// the server stores dates as UTC (not right, but very convienient)
			// we need to convert them to the local time of the user so they can edit it	
			TimeSpan timezoneBias = UserInformation.GetUserTimeZoneBias(USER, DateTime.UtcNow);
			#endregion

			CalendarItem ci = new CalendarItem();
			ci.description = evt.Description;
			// Each date is passed through vc.Adjust with the bias, the bias is then subtracted
			// again, and the result is formatted with the invariant culture so
			// ConvertCalendarItemToData can parse it back.
			ci.endDate = vc.Adjust(evt.DateEnd, timezoneBias).Subtract(timezoneBias).ToString(System.Globalization.CultureInfo.InvariantCulture);
			ci.guid = evt.UID;
			ci.location = evt.Location;
			ci.startDate = vc.Adjust(evt.DateStart, timezoneBias).Subtract(timezoneBias).ToString(System.Globalization.CultureInfo.InvariantCulture);
			ci.subject = evt.Summary;
			ci.categories = evt.Categories;

			ci.recurring = evt.RRule.Frequency != RecurringRule.FrequencyTypes.None;
			ci.daily = evt.RRule.Frequency == RecurringRule.FrequencyTypes.Daily;
			ci.weekly = evt.RRule.Frequency == RecurringRule.FrequencyTypes.Weekly;
			ci.monthly = evt.RRule.Frequency == RecurringRule.FrequencyTypes.Monthly;
			ci.yearly = evt.RRule.Frequency == RecurringRule.FrequencyTypes.Yearly;

			ci.occurrences = evt.RRule.Count;
			// Only the first MonthDays and first SetPos values are kept; a rule with several loses
			// the rest, and a missing or empty array gives 0.
			ci.dayofmonth = evt.RRule.MonthDays != null && evt.RRule.MonthDays.Length > 0 ? evt.RRule.MonthDays[0] : 0;
			ci.setpos = evt.RRule.SetPos != null && evt.RRule.SetPos.Length > 0 ? evt.RRule.SetPos[0] : 0;
			ci.daysofweek = 0;
			// Plain weekdays and nth-weekday entries are ORed into the same mask, so Days {Monday,
			// Friday} gives 2|32 = 34.
			if(evt.RRule.Days != null) {
				foreach(System.DayOfWeek day in evt.RRule.Days) {
					switch(day) {
						case DayOfWeek.Sunday:
							ci.daysofweek |= 1;
							break;
						case DayOfWeek.Monday:
							ci.daysofweek |= 2;
							break;
						case DayOfWeek.Tuesday:
							ci.daysofweek |= 4;
							break;
						case DayOfWeek.Wednesday:
							ci.daysofweek |= 8;
							break;
						case DayOfWeek.Thursday:
							ci.daysofweek |= 16;
							break;
						case DayOfWeek.Friday:
							ci.daysofweek |= 32;
							break;
						case DayOfWeek.Saturday:
							ci.daysofweek |= 64;
							break;
					}
				}
			}
			if(evt.RRule.XthDays != null) {
				foreach(XthDay day in evt.RRule.XthDays) {
					switch(day.Day) {
						case DayOfWeek.Sunday:
							ci.daysofweek |= 1;
							break;
						case DayOfWeek.Monday:
							ci.daysofweek |= 2;
							break;
						case DayOfWeek.Tuesday:
							ci.daysofweek |= 4;
							break;
						case DayOfWeek.Wednesday:
							ci.daysofweek |= 8;
							break;
						case DayOfWeek.Thursday:
							ci.daysofweek |= 16;
							break;
						case DayOfWeek.Friday:
							ci.daysofweek |= 32;
							break;
						case DayOfWeek.Saturday:
							ci.daysofweek |= 64;
							break;
					}
					// Every XthDay overwrites nthday, so only the last entry's occurrence number
					// survives; monthyear is set only for yearly rules.
					ci.nthday = day.Occurence;
					if(ci.yearly) {
						ci.monthyear = evt.RRule.Months != null && evt.RRule.Months.Length > 0 ? evt.RRule.Months[0] : 1;
					}
				}
			}

			ArrayList exDates = new ArrayList();
			foreach(DateTimeZone dtz in evt.ExcludedDates) {
				exDates.Add(dtz.Date.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			ci.exludeddates = exDates.ToArray(typeof(string)) as string[];

			ci.interval = evt.RRule.Interval;
			// A negative interval is read as 1; zero is passed through unchanged.
			if(ci.interval < 0) ci.interval = 1;
			// Until is formatted whether or not the rule sets it, so the item always carries some
			// date text here.
			ci.until = evt.RRule.Until.ToString(System.Globalization.CultureInfo.InvariantCulture);

			ci.invities = new string[evt.AttendeeList.Count];
			int i = 0;
			foreach(Attendee at in evt.AttendeeList) {
				// The prefix test is case-insensitive through ToUpper, and Substring(7) drops
				// exactly the seven characters of "MAILTO:".
				ci.invities[i++] = at.Address.ToUpper().StartsWith("MAILTO:") ? at.Address.Substring(7) : at.Address;
			}

			// Only the first alarm counts, and an absolute trigger leaves reminder at 0. A
			// relative trigger is negated, so minus 15 minutes becomes 15.
			Alarm be = evt.AlarmList.Count > 0 ? evt.AlarmList[0] : null;
			ci.reminder = 0;
			if(be != null) {
				if(!be.Trigger.UseAbsolute) {
					ci.reminder = (int)be.Trigger.Relative.Negate().TotalMinutes;
				}
			}
			return ci;
		} // End EventToCalendarItem

		/// <summary>
		/// Rebuilds an Event from the flat item. The recurrence rule is filled only when recurring
		/// is set, dates are tagged "LOCAL" or "UTC" by an all-day test, and one display alarm is
		/// always added.
		/// </summary>
		private Event ConvertCalendarItemToData(CalendarItem ci, UserData USER) {
			#region Timezone Adjustment
			// This is where we adjust all the dates to local time
			// the server stores dates as UTC (not right, but very convienient)
			// we need to convert them to the local time of the user so they can edit it	
			TimeSpan timezoneBias = UserInformation.GetUserTimeZoneBias(USER, DateTime.UtcNow);
			#endregion

			Event evt = new Event();

			if(ci.recurring) {
				// The week start is always set to Sunday for recurring events.
				evt.RRule.WeekStart = DayOfWeek.Sunday;
				// until is parsed with the invariant culture and only when it is not empty;
				// otherwise the rule keeps its own Until.
				if(ci.until != null && ci.until.Length > 0) evt.RRule.Until = DateTime.Parse(ci.until, System.Globalization.CultureInfo.InvariantCulture);
				evt.RRule.Count = ci.occurrences;

				if(ci.interval < 0) ci.interval = 1;
				evt.RRule.Interval = ci.interval;

				// These checks run in order without else, so if a client sets several flags the
				// last true one decides, with yearly beating monthly, weekly and daily.
				if(ci.daily) evt.RRule.Frequency = RecurringRule.FrequencyTypes.Daily;
				if(ci.weekly) evt.RRule.Frequency = RecurringRule.FrequencyTypes.Weekly;
				if(ci.monthly) evt.RRule.Frequency = RecurringRule.FrequencyTypes.Monthly;
				if(ci.yearly) evt.RRule.Frequency = RecurringRule.FrequencyTypes.Yearly;

				// Values of zero or below leave MonthDays and SetPos unset.
				if(ci.dayofmonth > 0) evt.RRule.SetMonthDays(new int[1]{ci.dayofmonth});
				if(ci.setpos > 0) evt.RRule.SetSetPos(new int[1]{ci.setpos});

				// Each set bit becomes an XthDay with the same occurrence number: daysofweek 10
				// with nthday 2 gives second Monday and second Wednesday.
				if(ci.nthday != 0) {
					ArrayList xthDays = new ArrayList();
					if((ci.daysofweek & 1) == 1) {
						xthDays.Add(new XthDay(DayOfWeek.Sunday, ci.nthday));
					}
					if((ci.daysofweek & 2) == 2) {
						xthDays.Add(new XthDay(DayOfWeek.Monday, ci.nthday));
					}
					if((ci.daysofweek & 4) == 4) {
						xthDays.Add(new XthDay(DayOfWeek.Tuesday, ci.nthday));
					}
					if((ci.daysofweek & 8) == 8) {
						xthDays.Add(new XthDay(DayOfWeek.Wednesday, ci.nthday));
					}
					if((ci.daysofweek & 16) == 16) {
						xthDays.Add(new XthDay(DayOfWeek.Thursday, ci.nthday));
					}
					if((ci.daysofweek & 32) == 32) {
						xthDays.Add(new XthDay(DayOfWeek.Friday, ci.nthday));
					}
					if((ci.daysofweek & 64) == 64) {
						xthDays.Add(new XthDay(DayOfWeek.Saturday, ci.nthday));
					}
					evt.RRule.XthDays = xthDays.ToArray(typeof(XthDay)) as XthDay[];
				}

				// Days is built from the same mask even when XthDays was just set, so an
				// nth-weekday rule carries both lists.
				if(ci.daysofweek > 0) {
					ArrayList byDay = new ArrayList();
					if((ci.daysofweek & 1) == 1) {
						byDay.Add(DayOfWeek.Sunday);
					}
					if((ci.daysofweek & 2) == 2) {
						byDay.Add(DayOfWeek.Monday);
					}
					if((ci.daysofweek & 4) == 4) {
						byDay.Add(DayOfWeek.Tuesday);
					}
					if((ci.daysofweek & 8) == 8) {
						byDay.Add(DayOfWeek.Wednesday);
					}
					if((ci.daysofweek & 16) == 16) {
						byDay.Add(DayOfWeek.Thursday);
					}
					if((ci.daysofweek & 32) == 32) {
						byDay.Add(DayOfWeek.Friday);
					}
					if((ci.daysofweek & 64) == 64) {
						byDay.Add(DayOfWeek.Saturday);
					}
					evt.RRule.Days = byDay.ToArray(typeof(DayOfWeek)) as DayOfWeek[];
				}
			}

			// This runs outside the recurring check, so a yearly flag writes its month into the
			// rule even for a non-recurring item.
			if(ci.yearly) evt.RRule.SetMonths(new int[1]{ci.monthyear});

			ArrayList exDates = new ArrayList();
			// Each excluded date string must parse with the invariant culture, or the
			// FormatException ends the add with ResultCode -2.
			foreach(String d in ci.exludeddates) {
				exDates.Add(new DateTimeZone(DateTime.Parse(d, System.Globalization.CultureInfo.InvariantCulture), "UTC"));
			}
			evt.ExcludedDates = exDates.ToArray(typeof(DateTimeZone)) as DateTimeZone[];

			evt.Categories = ci.categories;
			evt.Description = ci.description;
			evt.UID = ci.guid;
			evt.Location = ci.location;

			DateTime tzDate1 = DateTime.Parse(ci.startDate, System.Globalization.CultureInfo.InvariantCulture);
			DateTime tzDate2 = DateTime.Parse(ci.endDate, System.Globalization.CultureInfo.InvariantCulture);
			// An event is treated as all-day when its length is within 0.1 hour (6 minutes) of 24
			// hours and its start plus the bias falls within one second of midnight. Example: bias
			// -5 h, start 05:00 and end 05:00 the next day give 00:00 to 00:00, stored as "LOCAL".
			if(Math.Abs(tzDate2.Subtract(tzDate1).TotalHours - 24) < 0.1) {
				if(tzDate1.Add(timezoneBias).TimeOfDay.TotalSeconds < 1) {
					evt.DateStart = new DateTimeZone(tzDate1.Add(timezoneBias), "LOCAL");
					evt.DateEnd = new DateTimeZone(tzDate2.Add(timezoneBias), "LOCAL");
				} else {
					// Events that are not all-day keep the parsed values unchanged and are tagged
					// "UTC".
					evt.DateEnd = new DateTimeZone(tzDate2, "UTC");
					evt.DateStart = new DateTimeZone(tzDate1, "UTC");
				}
			} else {
				evt.DateEnd = new DateTimeZone(tzDate2, "UTC");
				evt.DateStart = new DateTimeZone(tzDate1, "UTC");
			}
			
			evt.Summary = ci.subject;

			// The prefix check here is case-sensitive, so "mailto:x" gets a second prefix, while
			// the reading side strips it without regard to case.
			foreach(string invite in ci.invities) {
				evt.AttendeeList.Add(new Attendee(String.Empty, RoleTypes.REQ_PARTICIPANT, invite.StartsWith("MAILTO:") ? invite : "MAILTO:" + invite));
			}

			// An alarm is added even when reminder is 0. The five-argument TimeSpan is days,
			// hours, minutes, seconds and milliseconds, so reminder 15 gives a trigger of minus 15
			// minutes.
			Alarm be = new Alarm();
			be.Trigger = new Alarm.AlarmTrigger(new TimeSpan(0, 0, -ci.reminder, 0, 0), false);
			be.Action = "DISPLAY";
			be.Summary = ci.subject;
			be.Description = ci.subject;
			evt.AlarmList.Add(be);

			return evt;
		} // End ConvertCalendarItemToData

		/// <summary>
		/// Hashes description, dates, reminder, recurrence fields, categories and attendees joined
		/// with ';'. guid, until, occurrences and excluded dates are not part of the hash, so
		/// changing only those does not change it.
		/// </summary>
		private string HashCalendarItem(CalendarItem ci) {
			StringBuilder sb = new StringBuilder();
			sb.Append(ci.description);
			sb.Append(ci.endDate);
			sb.Append(ci.location);
			sb.Append(ci.reminder);
			sb.Append(ci.startDate);
			sb.Append(ci.subject);
			// Booleans append as "True" or "False" and integers as plain digits, so the hash text
			// is the same for equal items.
			sb.Append(ci.daily);
			sb.Append(ci.dayofmonth);
			sb.Append(ci.daysofweek);
			sb.Append(ci.interval);
			sb.Append(ci.monthly);
			sb.Append(ci.monthyear);
			sb.Append(ci.nthday);
			sb.Append(ci.recurring);
			sb.Append(ci.setpos);
			sb.Append(ci.weekly);
			sb.Append(ci.yearly);
			sb.Append(ci.categories);
			sb.Append(String.Join(";", ci.invities));
			return TextHelper.HashString(sb.ToString()).ToString();
		} // End HashCalendarItem

		/// <summary>
		/// Attendees and excluded dates repeat their key once per entry, so the arrays have 18
		/// fixed pairs plus one per list element; UnExCalendar gathers the repeats back into lists.
		/// </summary>
		private ExCalendarItem ExCalendar(CalendarItem item) {
			ArrayList keys = new ArrayList();
			ArrayList vals = new ArrayList();
			keys.Add("subject"); 			vals.Add(item.subject);
			keys.Add("location"); 			vals.Add(item.location);
			keys.Add("description"); 			vals.Add(item.description);
			keys.Add("startDate"); 			vals.Add(item.startDate);
			keys.Add("endDate"); 			vals.Add(item.endDate);
			foreach(string i in item.invities) {
				keys.Add("invities"); 			vals.Add(i);
			}
			foreach(string i in item.exludeddates) {
				keys.Add("exludeddates"); 			vals.Add(i);
			}
			keys.Add("reminder"); 			vals.Add(item.reminder.ToString());
			keys.Add("guid"); 			vals.Add(item.guid);
			// bool.ToString gives "True" or "False", which bool.Parse in UnExCalendar reads back.
			keys.Add("recurring"); 			vals.Add(item.recurring.ToString());
			keys.Add("daily"); 			vals.Add(item.daily.ToString());
			keys.Add("weekly"); 			vals.Add(item.weekly.ToString());
			keys.Add("monthly"); 			vals.Add(item.monthly.ToString());
			keys.Add("yearly"); 			vals.Add(item.yearly.ToString());
			keys.Add("monthyear"); 			vals.Add(item.monthyear.ToString());
			keys.Add("interval"); 			vals.Add(item.interval.ToString());
			keys.Add("occurrences"); 			vals.Add(item.occurrences.ToString());
			keys.Add("dayofmonth"); 			vals.Add(item.dayofmonth.ToString());
			keys.Add("daysofweek"); 			vals.Add(item.daysofweek.ToString());
			keys.Add("nthday"); 			vals.Add(item.nthday.ToString());
			keys.Add("setpos"); 			vals.Add(item.setpos.ToString());
			keys.Add("until"); 			vals.Add(item.until);
			keys.Add("categories"); 			vals.Add(item.categories);


			// As in ExContact, nulls become empty and every value is trimmed before encoding.
			for(int i = 0; i < vals.Count; i++) {
				string meg = (string)vals[i] ?? string.Empty;
				vals[i] = CommonTextConverter.base64Encode(meg.Trim());
			}

			ExCalendarItem ret = new ExCalendarItem();
			ret.key = keys.ToArray(typeof(string)) as string[];
			ret.val = vals.ToArray(typeof(string)) as string[];
			return ret;
		} // End ExCalendar

		/// <summary>
		/// Same pairing rules as UnExContact. Numeric and boolean keys are parsed with int.Parse
		/// and bool.Parse, so text such as "abc" throws and AddCalendar reports it as -2.
		/// </summary>
		private CalendarItem UnExCalendar(ExCalendarItem item) {
			CalendarItem ret = new CalendarItem();
			ArrayList exDates = new ArrayList();
			ArrayList invites = new ArrayList();
			for(int i = 0; i < item.key.Length; i++) {
				if(item.val.Length <= i) break;

				string key = item.key[i];
				string val = CommonTextConverter.base64Decode(item.val[i]);

				if(val == String.Empty) continue;

				switch(key) {
					case "subject": 		ret.subject = val; break;
					case "location": 		ret.location = val; break;
					case "description": 		ret.description = val; break;
					case "startDate": 		ret.startDate = val; break;
					case "endDate": 		ret.endDate = val; break;
					case "invities": 		invites.Add(val); break;
					case "exludeddates": 		exDates.Add(val); break;
					case "reminder": 		ret.reminder = int.Parse(val); break;
					case "guid": 		ret.guid = val; break;
					case "recurring": 		ret.recurring = bool.Parse(val); break;
					case "daily": 		ret.daily = bool.Parse(val); break;
					case "weekly": 		ret.weekly = bool.Parse(val); break;
					case "monthly": 		ret.monthly = bool.Parse(val); break;
					case "yearly": 		ret.yearly = bool.Parse(val); break;
					case "until": 		ret.until = val; break;
					case "monthyear": 		ret.monthyear = int.Parse(val); break;
					case "interval": 		ret.interval = int.Parse(val); break;
					case "occurrences": 		ret.occurrences = int.Parse(val); break;
					case "dayofmonth": 		ret.dayofmonth = int.Parse(val); break;
					case "daysofweek": 		ret.daysofweek = int.Parse(val); break;
					case "nthday": 		ret.nthday = int.Parse(val); break;
					case "setpos": 		ret.setpos = int.Parse(val); break;
					case "categories": 		ret.categories = val; break;
				}
			}
			// Both arrays are always created, possibly empty, and the foreach loops in
			// ConvertCalendarItemToData depend on them not being null.
			ret.invities = invites.ToArray(typeof(string)) as string[];
			ret.exludeddates = exDates.ToArray(typeof(string)) as string[];
			return ret;
		} // End UnExCalendar
		#endregion

		#region Tasks

		/// <summary>
		/// Same steps as DeleteCalendar but on the task store. On success Message stays empty
		/// rather than "Success".
		/// </summary>
		[WebMethod(Description="Deletes a task from zallalio")]
		public GenericResult DeleteTask(string AuthUserName, string AuthPassword, string guid) {
			GenericResult ret = new GenericResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					TaskData tasks  = RemoteWrapper.GetTasks(USER, USER.domain, USER.userName, "");

					foreach(TaskEventData evt in tasks.Events) {
						if(evt.UID == guid) {
							tasks.Events.Remove(evt);
							break;
						}
					}
					RemoteWrapper.UpdateTasks(USER, USER.domain, USER.userName, "", tasks);
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web DeleteTask

		[WebMethod(Description="Adds a task to ZallaLio")]
		public AddTaskResult AddTask(string AuthUserName, string AuthPassword, ExTaskItem item) {
			AddTaskResult ret = new AddTaskResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					TaskData tasks  = RemoteWrapper.GetTasks(USER, USER.domain, USER.userName, "");

					VCalendar evt = new VCalendar();
					TaskEventData z = new TaskEventData();

					TaskItem item2 = UnExTask(item);
					// An omitted priority or percentComplete leaves "" in the item, int.Parse then
					// throws, and the call returns -2.
					Todo td = ConvertTaskItemToData(item2);

					evt.TodoList.Add(td);
					evt.Method = MethodTypes.PUBLISH;
					z.Data = evt.ToString();
					z.UID = item2.guid;

					tasks.Events.Add(z);
					RemoteWrapper.UpdateTasks(USER, USER.domain, USER.userName, "", tasks);
					ret.Hash = GetHashString(item2);
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End Web AddTask

		[WebMethod(Description="Returns a list of guids and their hashes corresponding to all tasks")]
		public TaskListRequest RequestTaskList(string AuthUserName, string AuthPassword) {
			TaskListRequest ret = new TaskListRequest();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					ArrayList tasksList = new ArrayList();
					TaskData tasks  = RemoteWrapper.GetTasks(USER, USER.domain, USER.userName, "");
					// ParseAllEvents runs first so that ParsedEvents reflects the stored entries
					// before the loop reads them.
					tasks.ParseAllEvents();
					ArrayList events = tasks.ParsedEvents;
					foreach(VCalendar cal in events) {
						foreach(Todo td in cal.TodoList) {
							TaskMetaInfo a;
							a.Guid = td.UID;
							a.Hash = GetHashString(ConvertTaskDataToItem(td));
							tasksList.Add(a);
						}
					}
					ret.List = tasksList.ToArray(typeof(TaskMetaInfo)) as TaskMetaInfo[];
					ret.Message = "Success";
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End WebMethod RequestTaskList

		[WebMethod(Description="Returns a task based on guid")]
		public GetTaskResult GetTask(string AuthUserName, string AuthPassword, string guid) {
			GetTaskResult ret = new GetTaskResult();
			ret.Message = "";
			ret.ResultCode = 0;
			ret.Result = true;
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				ret.ResultCode = -1;
				ret.Message = "Failed to log in.";
				ret.Result = false;
			} else {
				try {
					TaskData tasks  = RemoteWrapper.GetTasks(USER, USER.domain, USER.userName, "");
					tasks.ParseAllEvents();
					ArrayList events = tasks.ParsedEvents;
					foreach(VCalendar cal in events) {
						foreach(Todo td in cal.TodoList) {
							if(td.UID == guid) {
								TaskItem ti = ConvertTaskDataToItem(td);
								ret.ExTask = ExTask(ti);
								ret.Hash = GetHashString(ti);
								ret.Message = "Success";
								return ret;
							}
						}
					}
				} catch(Exception E) {
					ret.ResultCode = -2;
					ret.Message = E.Message;
					ret.Result = false;
				}
			}

			return ret;
		} // End WebMethod GetTask

		/// <summary>
		/// Empty start or due text becomes DateTime.MinValue tagged "LOCAL", the sentinel
		/// ConvertTaskDataToItem turns back into "". Other dates are parsed with the current
		/// culture and tagged "UTC".
		/// </summary>
		private Todo ConvertTaskItemToData(TaskItem ti) {
			Todo z = new Todo();
			z.UID = ti.guid;
			z.Summary = ti.subject;

			if(ti.startDate == String.Empty) z.DateStart = new DateTimeZone(DateTime.MinValue, "LOCAL");
			else z.DateStart = new DateTimeZone(DateTime.Parse(ti.startDate), "UTC");

			if(ti.dueDate == String.Empty) z.Due = new DateTimeZone(DateTime.MinValue, "LOCAL");
			else z.Due = new DateTimeZone(DateTime.Parse(ti.dueDate), "UTC");

			if(ti.reminder != String.Empty) {
				Alarm a = new Alarm();
				a.Action = "DISPLAY";
				a.Summary = ti.subject;
				a.Description = ti.subject;
				// The reminder is TimeSpan text used as a relative trigger, so "-00:15:00" means
				// 15 minutes before.
				a.Trigger = new Alarm.AlarmTrigger(TimeSpan.Parse(ti.reminder), false);
				z.AlarmList.Add(a);
			}

			// The switch compares exact, case-sensitive text, and anything else becomes
			// NotStarted.
			switch(ti.status) {
				case "NeedsAction": z.Status = EventStatus.NotStarted; break;
				case "InProcess": z.Status = EventStatus.InProgress; break;
				case "Completed": z.Status = EventStatus.Completed; break;
				default: z.Status = EventStatus.NotStarted; break;
			}

			z.Priority = int.Parse(ti.priority);
			z.PercentComplete = int.Parse(ti.percentComplete);
			z.Description = ti.description;
			z.Categories = ti.categories;
			return z;
		} // End ConvertTaskItemToData

		/// <summary>
		/// Dates are formatted with the current culture, matching the culture-less DateTime.Parse
		/// in ConvertTaskItemToData. A MinValue date is the sentinel for a missing date and maps to
		/// "".
		/// </summary>
		private TaskItem ConvertTaskDataToItem(Todo todo) {
			TaskItem ret = new TaskItem();
			ret.subject = todo.Summary;
			if(todo.DateStart.Date == DateTime.MinValue) {
				//we dont have a dateStart that if fine, its optional
				ret.startDate = "";
			}else{
				ret.startDate = todo.DateStart.Date.ToString();
			}

			if(todo.Due.Date == DateTime.MinValue) {
				//we dont have a dateDue that is necessary
				ret.dueDate = "";
			}else{
				ret.dueDate = todo.Due.Date.ToString();
			}
			if(todo.AlarmList.Count > 0) {
				// Only the first alarm's relative trigger is read, and TimeSpan.ToString gives
				// text such as "-00:15:00" that TimeSpan.Parse accepts.
				ret.reminder = todo.AlarmList[0].Trigger.Relative.ToString();
			}else{
				ret.reminder = "";
			}


			// Status is the enum name as text, not one of the three strings ConvertTaskItemToData
			// switches on.
			ret.status = todo.Status.ToString();
			ret.priority = todo.Priority.ToString();
			ret.percentComplete = todo.PercentComplete.ToString();
			ret.description = todo.Description;
			ret.guid = todo.UID;
			ret.categories = todo.Categories;


			return ret;
		} // End ConvertTaskDataToItem

		/// <summary>
		/// Hashes the nine content fields in a fixed order with no separators; guid is left out, so
		/// the hash tracks content only.
		/// </summary>
		private string GetHashString(TaskItem ti) {
			StringBuilder sb = new StringBuilder();
			sb.Append(ti.subject);
			sb.Append(ti.startDate);
			sb.Append(ti.dueDate);
			sb.Append(ti.reminder);
			sb.Append(ti.status);
			sb.Append(ti.priority);
			sb.Append(ti.percentComplete);
			sb.Append(ti.description);
			sb.Append(ti.categories);
			return TextHelper.HashString(sb.ToString()).ToString();
		} // End GetHashString

		/// <summary>
		/// Appends the same fields in the same order as GetHashString(TaskItem), so both give the
		/// same value for the same task.
		/// </summary>
		private string GetTaskHashString(TaskItem ti) {
			StringBuilder sb = new StringBuilder();
			sb.Append(ti.subject);
			sb.Append(ti.startDate);
			sb.Append(ti.dueDate);
			sb.Append(ti.reminder);
			sb.Append(ti.status);
			sb.Append(ti.priority);
			sb.Append(ti.percentComplete);
			sb.Append(ti.description);
			sb.Append(ti.categories);
			return TextHelper.HashString(sb.ToString()).ToString();
		} // End GetTaskHashString

		/// <summary>
		/// Ten keys in TaskItem order, with nulls mapped to empty and values trimmed before
		/// encoding, as in ExContact.
		/// </summary>
		private ExTaskItem ExTask(TaskItem item) {
			ArrayList keys = new ArrayList();
			ArrayList vals = new ArrayList();
			keys.Add("subject"); 			vals.Add(item.subject);
			keys.Add("startDate"); 			vals.Add(item.startDate);
			keys.Add("dueDate"); 			vals.Add(item.dueDate);
			keys.Add("reminder"); 			vals.Add(item.reminder);
			keys.Add("status"); 			vals.Add(item.status);
			keys.Add("priority"); 			vals.Add(item.priority);
			keys.Add("percentComplete"); 			vals.Add(item.percentComplete);
			keys.Add("description"); 			vals.Add(item.description);
			keys.Add("guid"); 			vals.Add(item.guid);
			keys.Add("categories"); 			vals.Add(item.categories);

			for(int i = 0; i < vals.Count; i++) {
				string meg = (string)vals[i] ?? string.Empty;
				vals[i] = CommonTextConverter.base64Encode(meg.Trim());
			}

			ExTaskItem ret = new ExTaskItem();
			ret.key = keys.ToArray(typeof(string)) as string[];
			ret.val = vals.ToArray(typeof(string)) as string[];
			return ret;
		} // End ExTask

		/// <summary>
		/// Same pairing rules as UnExContact: stop at the shorter array, skip empty values, ignore
		/// unknown keys, and let a later duplicate win.
		/// </summary>
		private TaskItem UnExTask(ExTaskItem item) {
			TaskItem ret = new TaskItem();
			for(int i = 0; i < item.key.Length; i++) {
				if(item.val.Length <= i) break;

				string key = item.key[i];
				string val = CommonTextConverter.base64Decode(item.val[i]);

				if(val == String.Empty) continue;

				switch(key) {
					case "subject": 		ret.subject = val; break;
					case "startDate": 		ret.startDate = val; break;
					case "dueDate": 		ret.dueDate = val; break;
					case "reminder": 		ret.reminder = val; break;
					case "status": 		ret.status = val; break;
					case "priority": 		ret.priority = val; break;
					case "percentComplete": 		ret.percentComplete = val; break;
					case "description": 		ret.description = val; break;
					case "guid": 		ret.guid = val; break;
					case "categories": 		ret.categories = val; break;
				}
			}
			return ret;
		} // End UnExTask
		#endregion

		#region Sharing
		/// <summary>
		/// Unlike the other methods it returns no status struct: a failed login gives an empty
		/// array.
		/// </summary>
		[WebMethod]
		public Folder[] GetUserFolders(string AuthUserName, string AuthPassword) {
			UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword);

			if(USER == UserData.Empty) {
				return new Folder[] { };
			}

			ArrayList results = new ArrayList();

			Folder af;
			// The user's own address book, calendar and task folders always come first, writable,
			// named from global resource strings and owned by the login name.
			af.Name				= EvbeDex.Common.ResourceManager.GetGlobalResourceString("MENU_MyAddressBook");
			af.OwnerName		= AuthUserName;
			af.ItemType			= FolderItemType.Contact;
			af.ReadOnly			= false;
			results.Add(af);

			Folder cf;
			cf.Name				= EvbeDex.Common.ResourceManager.GetGlobalResourceString("MENU_MyCalendar");
			cf.OwnerName		= AuthUserName;
			cf.ItemType			= FolderItemType.Appointment;
			cf.ReadOnly			= false;
			results.Add(cf);

			Folder tf;
			tf.Name				= EvbeDex.Common.ResourceManager.GetGlobalResourceString("MENU_MyTasks");
			tf.OwnerName		= AuthUserName;
			tf.ItemType			= FolderItemType.Task;
			tf.ReadOnly			= false;
			results.Add(tf);

			// Adds shared folders after the three own ones. Only address book, calendar and task
			// shares are kept, and only with Read access (read-only) or Full access (writable).
			ShareConnectorData[] connectors = RemoteWrapper.GetUsersShareConnectors(USER);
			foreach(ShareConnectorData conn in connectors) {
				bool addit = false;
				// Starts from default values; ItemType and ReadOnly are set by the switches below,
				// and Name and OwnerName only once the share passes.
				Folder fo = new Folder();
				switch(conn.ShareType) {
					case SharingItem.AddressBook:
						fo.ItemType = FolderItemType.Contact;
						addit = true;
						break;
					case SharingItem.Calendar:
						fo.ItemType = FolderItemType.Appointment;
						addit = true;
						break;
					case SharingItem.Folder:
						// Dont sync email stuff
						addit = false;
						break;
					case SharingItem.Tasks:
						fo.ItemType = FolderItemType.Task;
						addit = true;
						break;
					case SharingItem.Notes:
						// Dont sync notes
						addit = false;
						break;
				}
				if(addit) {
					bool passes = false;
					switch(conn.Access) {
						case ShareAccess.None:
						// Share types not listed in the first switch keep addit false and are
						// skipped the same way as these.
						case ShareAccess.Customized:
							passes = false;
							break;
						case ShareAccess.Read:
							fo.ReadOnly = true;
							passes = true;
							break;
						case ShareAccess.Full:
							fo.ReadOnly = false;
							passes = true;
							break;
					}
					if(passes) {
						fo.Name = conn.FriendlyName;
						fo.OwnerName = conn.OwnerUsername;
						results.Add(fo);
					}
				}
			}
			return results.ToArray(typeof(Folder)) as Folder[];
		} // End Web GetUserFolders
		#endregion

		#region Structs
		/// <summary>
		/// One syncable folder as sent to the client; OwnerName is the name the client passes back
		/// to pick whose data to read.
		/// </summary>
		public struct Folder {
			public string Name;
			public string OwnerName;
			public FolderItemType ItemType;
			public bool ReadOnly;
		} // End Struct

		public enum FolderItemType {
			Appointment,
			Contact,
			Task
		} // End Enum

		/// <summary>
		/// Base result shape: Result is the success flag, ResultCode is 0 on success and negative
		/// on failure, and Message holds "Success", a fixed error text or an exception message.
		/// </summary>
		public struct GenericResult {
			public bool Result;
			public int ResultCode;
			public string Message;
		} // End Struct

		/// <summary>
		/// Trial and Expiration are filled only on success or, for Trial, on an expired license;
		/// Expiration uses the invariant culture.
		/// </summary>
		public struct LicenseResult {
			public bool Result;
			public int ResultCode;
			public string Message;
			public bool Trial;
			public string Expiration;
			public string UserMessage;
		} // End Struct

		public struct CountResult {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public int ContactCount;
			public int CalendarCount;
			public int TaskCount;
		} // End Struct

		/// <summary>
		/// One guid and hash pair per contact; the hash comes from GetHashString(ContactItem).
		/// </summary>
		public struct ContactMetaInfo {
			public string Guid;
			public string Hash;
		} // End Struct

		public struct ContactListRequest {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public ContactMetaInfo[] List;
		} // End Struct

		public struct GetContactResult {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public ExContactItem ExContact;
			public string Hash;
		} // End Struct

		/// <summary>
		/// Parallel arrays: val[i] is the encoded value for key[i], and readers stop at the shorter
		/// array.
		/// </summary>
		public struct ExContactItem {
			public string[] key;
			public string[] val;
		} // End Struct

		public struct AddContactResult {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public string Hash;
		} // End Struct

		public struct CalendarMetaInfo {
			public string Guid;
			public string Hash;
		} // End Struct

		public struct CalendarListRequest {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public CalendarMetaInfo[] List;
		} // End Struct

		public struct GetCalendarResult {
			public bool Result;
			public int ResultCode;
			public string Message;

			public ExCalendarItem ExCalendar;
			public string Hash;
		} // End Struct

		/// <summary>
		/// Same layout as ExContactItem, except that the keys "invities" and "exludeddates" may
		/// repeat once per list entry.
		/// </summary>
		public struct ExCalendarItem {
			public string[] key;
			public string[] val;
		} // End Struct

		public struct AddCalendarResult {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public string Hash;
		} // End Struct

		public struct TaskMetaInfo {
			public string Guid;
			public string Hash;
		} // End Struct

		public struct TaskListRequest {
			public bool Result;
			public int ResultCode;
			public string Message;

			public TaskMetaInfo[] List;
		} // End Struct

		public struct GetTaskResult {
			public bool Result;
			public int ResultCode;
			public string Message;

			public ExTaskItem ExTask;
			public string Hash;
		} // End Struct

		/// <summary>
		/// Same parallel-array layout with the ten TaskItem keys.
		/// </summary>
		public struct ExTaskItem {
			public string[] key;
			public string[] val;
		} // End Struct

		public struct AddTaskResult {
			public bool Result;
			public int ResultCode;
			public string Message;
			
			public string Hash;
		} // End Struct
		#endregion

	} // End pubic class Syncronize

} // End namespace
