/*
 * Static helpers for the web mail pages: selecting items in drop-down lists, mapping page strings
 * to remoting enums, formatting sizes, dates and addresses, checking folder paths, ranking table
 * rows, building help links, and appending text logs under App_Data\Logs. Each log writer first
 * builds one entry from the request: the client address, the first six characters of the session
 * id, and the user with their role. It then takes a lock, moves stray log files into the Logs
 * folder if that folder is missing, and appends the entry to a per-day file. Error, debug and EWS
 * logs each have their own lock. The administrative-log writers all share WebMailLogLockObject, so
 * their appends to the same day's file do not interleave. File errors are dropped by an empty
 * catch, but the entry text is built outside that try.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using EvbeDex.Common.Text;
using EvbeDex.Web;
using EvbeDex.Common;
using ZallaLio.Config.Messages;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	public partial class Utility
	{
		/// <summary>
		/// Serialises both LogError overloads, so two requests do not append to the same ErrorLog
		/// file at once.
		/// </summary>
		public static object LogLockObject = new object();
		/// <summary>
		/// Cache for LogLevel. It holds -1 until it is first read or set, and the getter replaces
		/// it from the server on every read.
		/// </summary>
		private static int _loglevel = -1;
        /// <summary>
        /// Ends in a directory separator because file names are appended to it directly, as in
        /// appDataLogPath + "DebugLog ...".
        /// </summary>
        public static string appDataLogPath = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Logs") + Path.DirectorySeparatorChar;
        /// <summary>
        /// App_Data root. It ends in a separator for the same reason as appDataLogPath, and it is
        /// the folder searched when stray logs are moved into Logs.
        /// </summary>
        public static string appDataPath = Path.Combine(WebPath.PhysicalAppPath, "App_Data") + Path.DirectorySeparatorChar;
		/// <summary>
		/// Guards the DebugLog files only.
		/// </summary>
		private static object debugLogLockObj = new object();
		/// <summary>
		/// Guards the EWSLog files only.
		/// </summary>
		private static object ewsLogLockObj = new object();
		/// <summary>
		/// Shared by every writer of the Administrative Log file: the general, system, domain,
		/// domain-settings and system-settings entries.
		/// </summary>
		public static object WebMailLogLockObject = new object();
		
		/// <summary>
		/// Case-insensitive selection by display text that never creates a missing item.
		/// </summary>
		public static void SetComboBoxText( System.Web.UI.WebControls.DropDownList lb, string text )
		{
			SetComboBoxText( lb, text, false, false );
		}
		
		public static void SetComboBoxText( System.Web.UI.WebControls.DropDownList lb, string text, bool caseSensitive )
		{
			SetComboBoxText( lb, text, caseSensitive, false );
		}

		/// <summary>
		/// Selects each item whose Text matches and clears Selected on all others, so a previous
		/// selection does not survive. If nothing matched and createIfNotFound is true, the text is
		/// inserted as a new item at index 0 and selected. Otherwise the list ends with no item
		/// marked selected.
		/// </summary>
		public static void SetComboBoxText( System.Web.UI.WebControls.DropDownList lb, string text, bool caseSensitive, bool createIfNotFound )
		{
            bool found = false;
			if( caseSensitive )
			{
				foreach( System.Web.UI.WebControls.ListItem item in lb.Items )
				{
					if( item.Text == text )
					{
						item.Selected = true;
						found = true;
					}
					else
					{
						item.Selected = false;
					}
				}
			}
			else
			{
				foreach( System.Web.UI.WebControls.ListItem item in lb.Items )
				{
					// Lower-cases both sides with the invariant culture, so "INBOX" matches
					// "Inbox" whatever the server's culture is.
					if( item.Text.ToLowerInvariant() == text.ToLowerInvariant() )
					{
						item.Selected = true;
						found = true;
					}
					else
					{
						item.Selected = false;
					}
				}
			}

			if( !found )
			{
				if( createIfNotFound )
				{
					lb.Items.Insert( 0, text );
					lb.SelectedIndex = 0;
				}
			}
		}
		
		public static bool SetComboBoxValue( System.Web.UI.WebControls.DropDownList lb, string text )
		{
			return SetComboBoxValue( lb, text, false, false );
		}
		
		public static bool SetComboBoxValue( System.Web.UI.WebControls.DropDownList lb, string text, bool caseSensitive )
		{
			return SetComboBoxValue( lb, text, caseSensitive, false );
		}
		
		/// <summary>
		/// Works like SetComboBoxText but matches on item Value, using an invariant string.Compare
		/// with ignoreCase set to !caseSensitive. The return value reports whether an existing item
		/// matched, so it is false even when createIfNotFound has just added and selected the
		/// value.
		/// </summary>
		public static bool SetComboBoxValue( System.Web.UI.WebControls.DropDownList lb, string val, bool caseSensitive, bool createIfNotFound )
		{
            bool found = false;
			foreach( System.Web.UI.WebControls.ListItem item in lb.Items )
			{
				if( string.Compare( item.Value, val, !caseSensitive, CultureInfo.InvariantCulture ) == 0 )
				{
					item.Selected = true;
					found = true;
				}
				else
				{
					item.Selected = false;
				}
			}
			
			if( !found )
			{
				if( createIfNotFound )
				{
					lb.Items.Insert( 0, val );
					lb.SelectedIndex = 0;
				}
			}
            return found;
        }
		
		/// <summary>
		/// Maps a sort key from the page to the remoting enum, ignoring case. A null or
		/// unrecognised key falls back to Date.
		/// </summary>
		public static ZallaLio.RemoteInterface.DataClasses.MessageSortType GetMessageSortType( string sortString )
		{
			ZallaLio.RemoteInterface.DataClasses.MessageSortType msgSort = ZallaLio.RemoteInterface.DataClasses.MessageSortType.Date;
			if( sortString == null )
				return msgSort;
			
			// Only whole keys match: "FROM" maps to From, but "fromaddress" falls back to Date.
			if( sortString.ToLowerInvariant() == "from" )
				msgSort = ZallaLio.RemoteInterface.DataClasses.MessageSortType.From;
			else if( sortString.ToLowerInvariant() == "size" )
				msgSort = ZallaLio.RemoteInterface.DataClasses.MessageSortType.Size;
			else if( sortString.ToLowerInvariant() == "subject" )
				msgSort = ZallaLio.RemoteInterface.DataClasses.MessageSortType.Subject;
			else if( sortString.ToLowerInvariant() == "to" )
				msgSort = ZallaLio.RemoteInterface.DataClasses.MessageSortType.To;
			else if ( sortString.ToLowerInvariant() == "attachmentstring" )
				msgSort = ZallaLio.RemoteInterface.DataClasses.MessageSortType.AttachmentString;
			return msgSort;
		}
		
		/// <summary>
		/// Returns the URL to record with a logged error, or an empty string outside a request.
		/// When the current page is frmError.aspx and a referrer exists, it returns the referrer
		/// instead, so the log names the page that failed rather than the error page.
		/// </summary>
		private static string GetCurrentPage()
		{
			System.Web.HttpContext context = System.Web.HttpContext.Current;
			if( context == null )
				return "";

			string pageUrl = context.Request.Url.ToString();
			string referrer = context.Request.UrlReferrer!=null ? context.Request.UrlReferrer.ToString() : "";
			
			// If we are on the error page, we don't want to show that
			if( referrer.HasValue() && pageUrl.ContainsInvariant( "frmError.aspx" ) )
				return referrer;
			else
				return pageUrl;
		}

		/// <summary>
		/// Appends the exception, the user, the local time and the page to the day's ErrorLog file.
		/// A null exception is replaced by a placeholder so that a record is still written.
		/// ThreadAbortException is skipped because ASP.NET raises it for Response.Redirect and
		/// Response.End.
		/// </summary>
		public static void LogError( Exception ex, string note )
		{
			if( ex == null )
				ex = new Exception( "Null exception (likely a 404 or something else produced by IIS)" );
			
			if( !(ex is System.Threading.ThreadAbortException) )
			{
                string userEmail = Global.CurrentUser == null ? "unknown" : Global.CurrentUser.EmailAddress;
                string currentPage = GetCurrentPage();
                // Record layout: a user line, a time line, a page line when there is a page, a
                // blank line, then ex.ToString() with its stack trace. The writer puts a =======
                // separator before each record.
                string errorStr = "[CurrentUser: " + userEmail + "]\r\n[" + DateTime.Now + "]\r\n" + currentPage + (currentPage.HasValue() ? "\r\n" : "") + "\r\n" + ex.ToString();
				// Only the file work is inside this try. Its empty catch drops any IO or
				// permission failure, so a failed write does not reach the page.
				try
				{
					lock( LogLockObject )
					{
						// Runs on the first write when the Logs folder is missing. It creates the
						// folder and moves into it every .txt file anywhere under App_Data whose
						// path contains "log". Subfolders are flattened. A file with the same name
						// already in Logs is overwritten, because File.Copy is called with
						// overwrite true before the source is deleted.
						if( !Directory.Exists( appDataLogPath ) )
						{
							Directory.CreateDirectory( appDataLogPath );
							
							//move logs to sub folder
							List<string> files = new List<string>();
                            
							string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
							files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
							foreach( string file in files )
							{
								string newName = appDataLogPath + Path.GetFileName( file );
								File.Copy( file, newName, true );
								File.Delete( file );
							}
						}

                        // One file per local day, stamped yyyy.MM.dd so the files sort by date.
                        // StreamWriter with append true creates the file on the day's first write.
                        string path = string.Format("{0}ErrorLog {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now);
						using( StreamWriter f = new StreamWriter( path, true ) )
						{
							f.Write( "=======\r\n" + errorStr + "\r\n" );
						}
					}
				}
				catch
				{}
			}
		}
		
		/// <summary>
		/// Logs a plain message in the same ErrorLog format as the exception overload. When nobody
		/// is signed in, the user field is empty instead of "unknown". It shares LogLockObject and
		/// the folder move with that overload.
		/// </summary>
		public static void LogError( string note )
		{
            string userEmail = Global.CurrentUser == null ? "" : Global.CurrentUser.EmailAddress;
            string currentPage = GetCurrentPage();
            string error = "[CurrentUser: " + userEmail + "]\r\n[" + DateTime.Now + "]\r\n" + currentPage + (currentPage.HasValue() ? "\r\n" : "") + "\r\n" + note;

			try
			{
				lock( LogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						//move logs to sub folder
						List<string> files = new List<string>();

						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

                    string path = string.Format("{0}ErrorLog {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now);
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( "=======\r\n" + error + "\r\n" );
					}
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Every get reads the web mail log level from the server's global mail settings. It uses
		/// the bypass session string rather than a user session and stores the result in _loglevel.
		/// A value given to the setter is therefore replaced on the next read.
		/// </summary>
		public static int LogLevel
		{
			get
			{
				UserData user = new UserData();
				user.sessionStr = RemoteWrapper.bypassStr;
				GlobalMailSettingsData settings = RemoteWrapper.GetGlobalMailSettings( user );
				_loglevel = settings.LogSettings.webMailLogLevel;
				
				return _loglevel;
			}
			set
			{
				_loglevel = value;
			}
		}

		/// <summary>
		/// Writes one line to the day's Administrative Log: the time, client address, session
		/// prefix, note, and then the address.
		/// </summary>
		public static void AddGeneralWebMailLog( string email, string note )
		{
			string fileEmail = "";
			// A valid address is logged as given; anything else goes through Parser.StripUserName
			// first.
			if( Parser.VerifyEmail( email ) )
				fileEmail = email;
			else
				fileEmail = Parser.StripUserName( email );

			string fileIPAddress = HttpContext.Current.Request.UserHostAddress;
			// Only the first six characters of the session id are logged, and with no session the
			// brackets stay empty. HttpContext.Current must be set, because its Request is read
			// without a null check.
			string sessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring( 0, 6 ) : "";
			// Shape of a line: "14:05:09 PM [ip][abcdef] note : user". HH combined with tt gives a
			// 24-hour clock followed by AM/PM.
			string logText = string.Format( "{0} [{1}][{2}] {3} : {4}\r\n", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, note, fileEmail } );
			
			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( logText );
					}
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Appends a timestamped line to the day's DebugLog file under its own lock, so debug
		/// output does not wait on the error or administrative logs. It moves stray logs on first
		/// use in the same way as the other writers.
		/// </summary>
		public static void AddDebugLog( string logText )
		{
			string path = string.Format( "{0}DebugLog {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );

			string msg = string.Format( "{0} - {1}\r\n", DateTime.Now.ToString( "HH:mm:ss tt" ), logText ) ;

			try
			{
				lock( debugLogLockObj )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						//move other logs to new directory
						List<string> files = new List<string>();
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( msg );
					}
				}
			}
			catch
			{}
		}

        /// <summary>
        /// Same as AddDebugLog, but writes EWSLog files under ewsLogLockObj.
        /// </summary>
        public static void AddEWSLog(string logText)
        {
            string path = string.Format("{0}EWSLog {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now);

            string msg = string.Format("{0} - {1}\r\n", DateTime.Now.ToString("HH:mm:ss tt"), logText);

            try
            {
                lock (ewsLogLockObj)
                {
                    if (!Directory.Exists(appDataLogPath))
                    {
                        Directory.CreateDirectory(appDataLogPath);

                        //move other logs to new directory
                        List<string> files = new List<string>();
                        string[] logs = Directory.GetFiles(appDataPath, "*.txt", SearchOption.AllDirectories);
                        files = logs.Where(p => p.ContainsInvariant("log")).ToList();
                        foreach (string file in files)
                        {
                            string newName = appDataLogPath + Path.GetFileName(file);
                            File.Copy(file, newName, true);
                            File.Delete(file);
                        }
                    }

                    using (StreamWriter f = new StreamWriter(path, true))
                    {
                        f.Write(msg);
                    }
                }
            }
            catch
            { }
        }
		
		/// <summary>
		/// Writes a [System] line to the Administrative Log naming the user and their highest role.
		/// Roles are checked from most to least privileged, so a primary system admin who is also a
		/// domain admin is logged as "Primary System Admin".
		/// </summary>
		public static void AddSystemWebMailLog( UserData user, string note )
		{
			string reportEmail = "";
			if( Parser.VerifyEmail( user.EmailAddress ) )
				reportEmail = user.EmailAddress;
			else
				reportEmail = Parser.StripUserName( user.EmailAddress );
		
			string reportIPAddress = HttpContext.Current.Request.UserHostAddress;
			string reportSessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring(0,6) : "";
			string reportType = "";
			string securityLevel = "";
			if( user.securityFlags.IsPrimarySystemAdmin )
				securityLevel = "Primary System Admin";
			else if( user.securityFlags.IsSystemAdmin )
				securityLevel = "System Admin";
			else if( user.securityFlags.IsDomainAdmin )
				securityLevel = "Domain Admin";
			else
				securityLevel = "User";
			if( string.IsNullOrEmpty( securityLevel ) )
				reportType = string.Format( "{0} [{1}][{2}][System] {3} : [{4}]\r\n", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), reportIPAddress, reportSessionID, note, reportEmail } );
			else
				reportType = string.Format( "{0} [{1}][{2}][System] {3} : [{4} ({5})]\r\n", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), reportIPAddress, reportSessionID, note, reportEmail, securityLevel } );

			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						//move logs to sub folder
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( reportType );
					}
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Like AddSystemWebMailLog, but tags the line with "[Domain : name]" so entries can be
		/// traced to one domain.
		/// </summary>
		public static void AddDomainWebMailLog( UserData user, string domain, string note )
		{
			string reportEmail = "";
			if( Parser.VerifyEmail( user.EmailAddress ) )
				reportEmail = user.EmailAddress;
			else
				reportEmail = Parser.StripUserName( user.EmailAddress );
		
			string reportIPAddress = HttpContext.Current.Request.UserHostAddress;
			string reportSessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring(0,6) : "";
			string reportType = "";
			string securityLevel = "";
			if( user.securityFlags.IsPrimarySystemAdmin )
				securityLevel = "Primary System Admin";
			else if( user.securityFlags.IsSystemAdmin )
				securityLevel = "System Admin";
			else if( user.securityFlags.IsDomainAdmin )
				securityLevel = "Domain Admin";
			else
				securityLevel = "User";
			if( string.IsNullOrEmpty( securityLevel ) )
				reportType = string.Format( "{0} [{1}][{2}][Domain : {3}] {4} : [{5}]\r\n", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), reportIPAddress, reportSessionID, domain, note, reportEmail } );
			else
				reportType = string.Format( "{0} [{1}][{2}][Domain : {3}] {4} : [{5} ({6})]\r\n", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), reportIPAddress, reportSessionID, domain, note, reportEmail, securityLevel } );

			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						//move logs to sub folder
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( reportType );
					}
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Domain-scoped counterpart of AddGeneralWebMailLog for callers that hold only an address.
		/// The domain tag sits between the session prefix and the note.
		/// </summary>
		public static void AddDomainSettingsLog( string email, string domain, string note )
		{
			string fileEmail = "";
			if( Parser.VerifyEmail( email ) )
				fileEmail = email;
			else
				fileEmail = Parser.StripUserName( email );

			string fileIPAddress = HttpContext.Current.Request.UserHostAddress;
			string sessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring( 0, 6 ) : "";
			string logText = string.Format( "{0} [{1}][{2}][Domain : {3}] {4} : {5}\r\n", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, domain, note, fileEmail } );
			
			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( logText );
					}
				}
			}
			catch
			{}
		}

		/// <summary>
		/// The note is expected to look like "action: detail". It is split at the first colon only,
		/// so colons inside the detail survive. The action is logged before "by [user]" and the
		/// detail after it. A note without a colon is logged with an empty detail.
		/// </summary>
		public static void AddDomainSettingsLog( UserData user, string domain, string note )
		{
			string fileEmail = "";
			if( Parser.VerifyEmail( user.EmailAddress ) )
				fileEmail = user.EmailAddress;
			else
				fileEmail = Parser.StripUserName( user.EmailAddress );
				
			string fileIPAddress = HttpContext.Current.Request.UserHostAddress;
			string sessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring( 0, 6 ) : "";
			string[] notes = note.Split( new Char[] { ':' }, 2 );
			string logText = "";		
			string securityLevel = "";
			if( user.securityFlags.IsPrimarySystemAdmin )
				securityLevel = "Primary System Admin";
			else if( user.securityFlags.IsSystemAdmin )
				securityLevel = "System Admin";
			else if( user.securityFlags.IsDomainAdmin )
				securityLevel = "Domain Admin";
			else
				securityLevel = "User";
			// Split returns one element when there is no colon. Padding the array to two elements
			// keeps notes[1] valid for the code below.
			if( notes.Length < 2 ) notes = new string[] { notes[0], "" };
			// An empty note leaves logText empty, so the write below appends nothing, though it
			// still creates the day's file if it is absent. The detail keeps the space that
			// followed the colon: "Changed alias: x" logs " x" after the final colon.
			if( !string.IsNullOrEmpty( note ) )
			{
				string restOfString = "";
				// When the detail contains a blank line, the first newline in the detail is
				// removed; the Insert of an empty string adds nothing. Example: " x\n\ny" has its
				// first newline at index 2, so it becomes " x\ny".
				if( notes[1].Contains( "\n\n" ) )
				{
					string removeStr = "\n";
					int graphStart = notes[1].IndexOf( removeStr );
					restOfString = notes[1].Remove( graphStart, removeStr.Length ).Insert( graphStart, "" );
				}
				else
					restOfString = notes[1];

				if( string.IsNullOrEmpty( securityLevel ) )
					logText = string.Format( "{0} [{1}][{2}][Domain : {3}] {4} by [{5}] : {6}", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, domain, notes[0], fileEmail, restOfString } );
				else
					logText = string.Format( "{0} [{1}][{2}][Domain : {3}] {4} by [{5} ({6})] : {7}", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, domain, notes[0], fileEmail, securityLevel, restOfString } );
			}
			
			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( logText );
					}
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Variant for callers that hold only an address. It splits the note at the first colon
		/// like the domain-settings writer and logs "[System] action by [address] : detail" with no
		/// role.
		/// </summary>
		public static void AddSystemSettingsLog( string email, string note )
		{
			string fileEmail = "";
			if( Parser.VerifyEmail( email ) )
				fileEmail = email;
			else
				fileEmail = Parser.StripUserName( email );

			string fileIPAddress = HttpContext.Current.Request.UserHostAddress;
			string sessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring( 0, 6 ) : "";
			// The note must not be null here, because Split is called on it directly; unlike the
			// UserData overload, this one does not replace null.
			string[] notes = note.Split( new Char[] { ':' }, 2 );
			if( notes.Length < 2 ) notes = new string[] { notes[0], "" };
			string restOfString = "";
			if( notes[1].Contains( "\n\n" ) )
			{
				string removeStr = "\n";
				int graphStart = notes[1].IndexOf( removeStr );
				restOfString = notes[1].Remove( graphStart, removeStr.Length ).Insert( graphStart, "" );
			}
			else
				restOfString = notes[1];
			string logText = string.Format( "{0} [{1}][{2}][System] {3} by [{4}] : {5}", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, notes[0], fileEmail, restOfString } );
			
			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( logText );
					}
				}
			}
			catch
			{}
		}
		
		public static void AddSystemSettingsLog( UserData user, string note )
		{
			// A null note becomes empty. With an empty note no text is built, and the write
			// appends an empty string.
			if( note == null ) note = "";
			string fileEmail = "";
			if( Parser.VerifyEmail( user.EmailAddress ) )
				fileEmail = user.EmailAddress;
			else
				fileEmail = Parser.StripUserName( user.EmailAddress );

			string fileIPAddress = HttpContext.Current.Request.UserHostAddress;
			string sessionID = HttpContext.Current.Session != null ? HttpContext.Current.Session.SessionID.Substring( 0, 6 ) : "";
			string[] notes = note.Split( new Char[] { ':' }, 2 );	
			string logText = "";
			string securityLevel = "";
			if( user.securityFlags.IsPrimarySystemAdmin )
				securityLevel = "Primary System Admin";
			else if( user.securityFlags.IsSystemAdmin )
				securityLevel = "System Admin";
			else if( user.securityFlags.IsDomainAdmin )
				securityLevel = "Domain Admin";
			else
				securityLevel = "User";	
			if( !string.IsNullOrEmpty( note ) )
			{
				string restOfString = "";
				if( notes.Length < 2 ) notes = new string[] { notes[0], "" };
				if( notes[1].Contains( "\n\n" ) )
				{
					string removeStr = "\n";
					int graphStart = notes[1].IndexOf( removeStr );
					restOfString = notes[1].Remove( graphStart, removeStr.Length ).Insert( graphStart, "" );
				}
				else
					restOfString = notes[1];
				
				if( string.IsNullOrEmpty( securityLevel ) )
					logText = string.Format( "{0} [{1}][{2}][System] {3} by [{4}] : {5}", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, notes[0].Trim(), fileEmail, restOfString } );
				else
					logText = string.Format( "{0} [{1}][{2}][System] {3} by [{4} ({5})] : {6}", new object[] { DateTime.Now.ToString( "HH:mm:ss tt" ), fileIPAddress, sessionID, notes[0], fileEmail, securityLevel, restOfString } );
			}
			
			try
			{
				lock( WebMailLogLockObject )
				{
					if( !Directory.Exists( appDataLogPath ) )
					{
						Directory.CreateDirectory( appDataLogPath );
						
						List<string> files = new List<string>();
						
						string[] logs = Directory.GetFiles( appDataPath, "*.txt", SearchOption.AllDirectories );
						files = logs.Where( p => p.ContainsInvariant( "log" ) ).ToList();
						foreach( string file in files )
						{
							string newName = appDataLogPath + Path.GetFileName( file );
							File.Copy( file, newName, true );
							File.Delete( file );
						}
					}

					string path = string.Format( "{0}Administrative Log {1:yyyy.MM.dd}.txt", appDataLogPath, DateTime.Now );
					using( StreamWriter f = new StreamWriter( path, true ) )
					{
						f.Write( logText );
					}
				}
			}
			catch
			{}
		}
		
		/// <summary>
		/// Widens the value to long and uses the long overload.
		/// </summary>
		public static string GetStatsString( int val, string KB )
		{
			return GetStatsString( (long)val, KB );
		}

		/// <summary>
		/// Converts a byte count to whole kilobytes for display, with the unit label supplied by
		/// the caller. Zero shows 0, and 1 to 1023 show 1. Larger values use integer division by
		/// 1024 and are grouped in the current culture: 1536 gives "1 KB", and 2097152 gives "2,048
		/// KB" in an English culture.
		/// </summary>
		public static string GetStatsString( long val, string KB )
		{
			if( val == 0 )
				return "0 " + KB;
			else if( val < 1024 )
				return "1 " + KB;
			else
				return string.Format( "{0:n0} {1}", ( val / 1024 ), KB );
		}
		
		/// <summary>
		/// Pulls addresses out of a free-typed recipient field. Angle brackets, commas, semicolons
		/// and quotes become spaces, and the text is split on spaces. Only tokens containing "@"
		/// that pass Parser.VerifyEmail are kept, in their original order. Empty tokens and display
		/// names drop out, so a quoted name followed by an address in brackets yields just the
		/// address.
		/// </summary>
		public static string[] GetEmailArray( string toText )
		{
			toText = toText.Replace( '<', ' ' ).Replace( '>', ' ' ).Replace( ',', ' ' ).Replace( ';', ' ' ).Replace( '"', ' ' );
			string[] toArr = toText.Split( ' ' );
			ArrayList recips = new ArrayList();
			foreach( string toAddr in toArr )
			{
				if( toAddr.IndexOf( '@' ) > -1 && Parser.VerifyEmail( toAddr ) )
					recips.Add( toAddr );
			}
			return (string[])recips.ToArray( typeof(string) );
		}
		
		/// <summary>
		/// Chooses a mailing-list kind by substring, checked in the order digest, kill, poster, so
		/// "digestkill" maps to DigestSubscribers. Null or no match gives ListSubscribers.
		/// </summary>
		public static ListTypes GetListType( string s )
		{
			if( s == null )
				return ListTypes.ListSubscribers;
			s = s.ToLowerInvariant();
			if( s.IndexOf( "digest" ) > -1 )
				return ListTypes.DigestSubscribers;
			if( s.IndexOf( "kill" ) > -1 )
				return ListTypes.KillList;
			if( s.IndexOf( "poster" ) > -1 )
				return ListTypes.PosterList;
			return ListTypes.ListSubscribers;
		}
		
		/// <summary>
		/// Decodes a MIME part's text to bytes according to its transfer encoding. Base64 is
		/// decoded directly. Any encoding containing "quoted" goes through
		/// MessagePartData.GetBytesFromQP with the part's charset. Anything else is encoded from
		/// the text using the part's charset.
		/// </summary>
		public static byte[] GetMessagePartBytes( MessagePartData part )
		{
			if( part.encoding.ToLowerInvariant().IndexOf( "base64" ) > -1 )
			{
				return Convert.FromBase64String( part.text );
			}
			else if( part.encoding.ToLowerInvariant().IndexOf( "quoted" ) > -1 )
			{
				return MessagePartData.GetBytesFromQP( part.text, part.charSet );
			}
			else
			{
				Encoding encoding = Encoding.UTF8;
				// An unknown charset name makes GetEncoding throw, and the catch keeps UTF-8 as
				// the fallback.
				try { encoding = Encoding.GetEncoding( part.charSet ); } catch {}
				return encoding.GetBytes( part.text );
			}
		}
		
		public static string GetSafeFileName( string filename )
		{
			return GetSafeFileName( filename, '_' );
		}
		
		/// <summary>
		/// Replaces each of the nine characters / \ : * ? " &lt; &gt; | with c and leaves all other
		/// characters alone. Example: "Re: a/b?.txt" becomes "Re_ a_b_.txt".
		/// </summary>
		public static string GetSafeFileName( string filename, char c )
		{
			filename = filename.Replace( '/', c ).Replace( 
				'\\', c ).Replace( ':', c ).Replace( '*', c ).Replace( '?', c ).Replace( '"', c ).Replace( '<', c ).Replace( '>', c ).Replace( '|', c );
			return filename;	
		}
		
		private static object lockObj = new object();
		/// <summary>
		/// One RichTextBox shared by all callers does the RTF parsing. lockObj serialises its use
		/// because the control holds one document at a time.
		/// </summary>
		private static System.Windows.Forms.RichTextBox rtBox = new System.Windows.Forms.RichTextBox();
		/// <summary>
		/// Loads the RTF into the shared control and reads back its Text, which is the content
		/// without formatting.
		/// </summary>
		public static string ConvertRTFtoPlainText( string rtf )
		{
			lock( lockObj )
			{
				rtBox.Rtf = rtf;
				return rtBox.Text;
			}
		}
		
		/// <summary>
		/// Builds a date header value of the form "Day, d Mon yyyy HH:mm:ss +hhmm" from local time.
		/// The hours keep their sign through d2: UTC-5 gives Hours -5, formatted "-05", then
		/// minutes "00", giving "-0500". A one-hour offset gives "0100", which gets a leading "+".
		/// </summary>
		public static string GetRFC822Date()
		{
			TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset( DateTime.Now );
			
			string str = string.Format( "{0:d2}{1:d2}", ts.Hours, Math.Abs( ts.Minutes ) );
			if( !str.StartsWith( "-" ) )
				str = "+" + str;
			
			return string.Format( "{0} {1}", GetEnglishDate( DateTime.Now ), str );
		}
		
		/// <summary>
		/// English day names are hard-coded so the header does not depend on the server culture.
		/// </summary>
		private static string GetEnglishDay( DateTime date )
		{
			switch( date.DayOfWeek )
			{
				case DayOfWeek.Monday:
					return "Mon";
				case DayOfWeek.Tuesday:
					return "Tue";
				case DayOfWeek.Wednesday:
					return "Wed";
				case DayOfWeek.Thursday:
					return "Thu";
				case DayOfWeek.Friday:
					return "Fri";
				case DayOfWeek.Saturday:
					return "Sat";
				case DayOfWeek.Sunday:
					return "Sun";
				default:
					return "Mon";
			}
		}
		
		private static string GetEnglishMonth( DateTime date )
		{
			switch( date.Month )
			{
				case 1:
					return "Jan";
				case 2:
					return "Feb";
				case 3:
					return "Mar";
				case 4:
					return "Apr";
				case 5:
					return "May";
				case 6:
					return "Jun";
				case 7:
					return "Jul";
				case 8:
					return "Aug";
				case 9:
					return "Sep";
				case 10:
					return "Oct";
				case 11:
					return "Nov";
				case 12:
					return "Dec";
				default:
					return "Jan";
			}
		}
		
		/// <summary>
		/// Produces "ddd, d MMM yyyy HH:mm:ss" with English names. The day number is not padded.
		/// The year and time use the invariant culture with escaped colons, so no culture-specific
		/// time separator appears.
		/// </summary>
		public static string GetEnglishDate( DateTime date )
		{
			return string.Format( "{0}, {1} {2} {3}", new object[] { GetEnglishDay( date ), date.Day, GetEnglishMonth( date ), date.ToString( @"yyyy HH\:mm\:ss", CultureInfo.InvariantCulture ) } );
		}
		
		/// <summary>
		/// True when the path lies under the system folder or under c:\windows or c:\winnt. This is
		/// a case-insensitive prefix test on the text of the path (a rooted path has its . and ..
		/// segments resolved first); it does not resolve the path on disk.
		/// </summary>
		public static bool IsProtectedFolder( string path )
		{
			// Rooted paths are normalised first, so "c:\temp\..\windows" is caught. Relative paths
			// are compared as typed and fail the prefix tests.
			if( Path.IsPathRooted( path ) ) path = Path.GetFullPath( path );
			path = path.ToLower( CultureInfo.InvariantCulture );
			
			string sys32 = Environment.GetFolderPath( Environment.SpecialFolder.System ).ToLower( CultureInfo.InvariantCulture );
			// A blank system folder path is ignored, since an empty prefix would match every path.
			if( sys32.Trim().Length > 0 && path.StartsWith( sys32 ) )
				return true;
				
			if( path.StartsWith( @"c:\windows" ) )
				return true;
				
			if( path.StartsWith( @"c:\winnt" ) )
				return true;
			
			return false;
		}
        
        /// <summary>
        /// Reports the first domain other than currentDomain whose folder equals, contains or sits
        /// inside the given path, comparing separator-split segments case-insensitively. For
        /// example, d:\mail conflicts with d:\mail\example.com in either direction. The outputs
        /// are empty strings when no domain conflicts.
        /// </summary>
        public static bool IsFolderInUse( UserData currentUser, string path, string currentDomain, out string otherSiteName, out string otherSitePath )
		{
			char[] splitArr = { System.IO.Path.DirectorySeparatorChar };
				
			string rootSiteLower = path.Trim().ToLower( CultureInfo.InvariantCulture );
			string[] rootSiteArr = rootSiteLower.Split( splitArr );
			
			// Fetches every domain through remoting with the caller's credentials. A domain whose
			// name equals currentDomain, ignoring case, is skipped so that a domain is not
			// reported against itself; a null currentDomain skips none.
			DomainData[] domains = RemoteWrapper.ListDomains( currentUser );
			foreach( DomainData domain in domains )
			{
				if( currentDomain != null && string.Compare( domain.name, currentDomain, true, CultureInfo.InvariantCulture ) == 0 )
					continue;
				string domainPathChk = domain.path.Trim().ToLower( CultureInfo.InvariantCulture );
				string[] domainPathChkArr = domainPathChk.Split( splitArr );
				
				bool cont = true;
				// With equal segment counts, there is a conflict only when the whole lowered,
				// trimmed strings are identical.
				if( rootSiteArr.Length == domainPathChkArr.Length )
				{
					if( rootSiteLower != domainPathChk )
						cont = false;
				}
				else if( rootSiteArr.Length < domainPathChkArr.Length )
				{
					// The path is shorter than the domain's: there is a conflict when each of the
					// path's segments matches the domain's segment at the same index. An empty
					// segment, such as one from a doubled or trailing separator, matches anything.
					for( int i = 0; i < rootSiteArr.Length; i++ )
					{
						if( rootSiteArr[i].Length > 0 && domainPathChkArr[i].Length > 0 && rootSiteArr[i] != domainPathChkArr[i] )
						{
							cont = false;
							break;
						}
					}
				}
				else
				{
					// The path is longer than the domain's: the same test runs over the domain's
					// segments, so a path inside a domain folder conflicts.
					for( int i = 0; i < domainPathChkArr.Length; i++ )
					{
						if( rootSiteArr[i].Length > 0 && domainPathChkArr[i].Length > 0 && rootSiteArr[i] != domainPathChkArr[i] )
						{
							cont = false;
							break;
						}
					}
				}
				
				if( cont )
				{
					otherSiteName = domain.name;
					otherSitePath = domain.path;
					return true;
				}
			}
			
			otherSiteName = "";
			otherSitePath = "";
			return false;
		}
		
		/// <summary>
		/// Returns a new table holding the input's rows ordered by sortString, a DataTable sort
		/// expression such as "Count DESC", with a rank column first numbered from 1. If the first
		/// input column is already named rank (in any case), it is reused and its values are
		/// replaced. Otherwise a rank column is added before copies of all input columns. The input
		/// table is disposed, so callers must not use it afterwards.
		/// </summary>
		public static DataTable SortDataTable( DataTable data, string sortString )
		{
			//assumes the first column is the one being ranked
			string nameCol = data.Columns[0].ColumnName;
			
			// Only {0} appears in the format, so sortString is not part of the filter. The filter
			// compares a quoted literal with itself, so every row passes and Select serves only to
			// sort.
			string expression = string.Format( "'{0}' = '{0}'", nameCol, sortString ); //dumb expression for sorting
			
			DataRow[] sortedRows = data.Select( expression, sortString );
			DataTable retVal = new DataTable( "data2" );
			
			bool columnExists = true;
			if( data.Columns[0].ColumnName.ToLowerInvariant() != "rank" )
			{
				retVal.Columns.Add( "rank", typeof( int ) );
				columnExists = false;
			}
			
			foreach( DataColumn col in data.Columns )
			{
				retVal.Columns.Add( col.ColumnName, col.DataType );
			}
			
			int rank = 1;
			foreach( DataRow row in sortedRows )
			{
				DataRow newRow = retVal.NewRow();
				
				newRow["rank"] = rank;
				
				//copy the rest of the values
				if( columnExists )
				{
					// The rank column already exists: columns 1 onward are copied at the same
					// index, leaving index 0 for the new rank.
					for( int column = 1; column < row.ItemArray.Length; column++ )
						newRow[column] = row[column];
				}
				else
				{
					// The rank column was added: every input column shifts right by one.
					for( int column = 0; column < row.ItemArray.Length; column++ )
						newRow[column+1] = row[column];
				}
				
				retVal.Rows.Add( newRow );
				rank++;
			}
			data.Dispose();
			
			return retVal;
		}

		/// <summary>
		/// Joins the strings with the delimiter between items, never after the last. trim applies
		/// to each item, not to the delimiter. An empty array gives an empty string.
		/// </summary>
		public static string Concat( string[] strings, string delimiter, bool trim )
		{
			StringBuilder sb = new StringBuilder();
			for( int i = 0; i < strings.Length; i++ )
			{
				if( trim )
					sb.Append( strings[i].Trim() );
				else
					sb.Append( strings[i] );

				if( i < strings.Length - 1 )
					sb.Append( delimiter );
			}

			return sb.ToString();
		}

		/// <summary>
		/// string.Split with an optional Trim on each item. Empty items are kept, so "a,,b" gives
		/// three items.
		/// </summary>
		public static string[] Split( string str, char delimiter, bool trim )
		{
			string[] retVal = str.Split( delimiter );

			if( trim )
				for( int i = 0; i < retVal.Length; i++ )
					retVal[i] = retVal[i].Trim();

			return retVal;
		}
		
		public static string GetBaseHelpURL( )
		{
			return "http://docs.example/Help/Mail/v10/";
		}
		
		/// <summary>
		/// Builds the help link for the signed-in role. The role is system admin when CurrentAdmin
		/// has that flag, else domain admin when CurrentUser has that flag, else user. The matching
		/// HelpType then chooses the built-in page (p=SA, DA or USR), the specialized page (the
		/// same code with a leading underscore), or Global.HelpURL. Global.HelpURL receives only
		/// the query string, with no page name.
		/// </summary>
		public static string GetHelpURL( )
		{
			string pageName = string.Format( "Default.aspx" );
			
            // Appended after the version. For example, an en-US thread culture and version 10.2.5
            // give "?p=SA&v=10.2.5&lang=en-US".
            string language = string.Format("&lang={0}", System.Threading.Thread.CurrentThread.CurrentCulture.ToString());

			// When CurrentAdmin is set but lacks the system-admin flag, the role still comes from
			// CurrentUser, just as in the branches below.
			if( Global.CurrentAdmin != null )
			{
				if( Global.CurrentAdmin.securityFlags.IsSystemAdmin )
				{					
					switch( Global.HelpType_SA )
					{
						case Global.HelpTypes.Full: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=SA&v={0}{1}", VersionForHelp(), language );
						case Global.HelpTypes.Specialized: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=_SA&v={0}{1}", VersionForHelp(), language );
						case Global.HelpTypes.Custom: return Global.HelpURL + string.Format( "?p=SA&v={0}{1}", VersionForHelp(), language );
						default: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=SA&v={0}{1}", VersionForHelp(), language );
					}
				}
				else if( Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin )
				{
					switch( Global.HelpType_DA )
					{
						case Global.HelpTypes.Full: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=DA&v={0}{1}", VersionForHelp(), language );
						case Global.HelpTypes.Specialized: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=_DA&v={0}{1}", VersionForHelp(), language );
						case Global.HelpTypes.Custom: return Global.HelpURL + string.Format( "?p=DA&v={0}{1}", VersionForHelp(), language );
						default: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=DA&v={0}{1}", VersionForHelp(), language );
					}
				}
				else
				{
					switch( Global.HelpType_U )
					{
						case Global.HelpTypes.Full: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=USR&v={0}{1}", VersionForHelp(), language );
						case Global.HelpTypes.Specialized: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=_USR&v={0}{1}", VersionForHelp(), language );
						case Global.HelpTypes.Custom: return Global.HelpURL + string.Format( "?p=USR&v={0}{1}", VersionForHelp(), language );
						default: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=USR&v={0}{1}", VersionForHelp(), language );
					}
				}
			}
			else if( Global.CurrentUser != null && Global.CurrentUser.securityFlags.IsDomainAdmin )
			{
				switch( Global.HelpType_DA )
				{
					case Global.HelpTypes.Full: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=DA&v={0}{1}", VersionForHelp(), language );
					case Global.HelpTypes.Specialized: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=_DA&v={0}{1}", VersionForHelp(), language );
					case Global.HelpTypes.Custom: return Global.HelpURL + string.Format( "?p=DA&v={0}{1}", VersionForHelp(), language );
					default: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=DA&v={0}{1}", VersionForHelp(), language );
				}
			}
			else
			{
				switch( Global.HelpType_U )
				{
					case Global.HelpTypes.Full: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=USR&v={0}{1}", VersionForHelp(), language );
					case Global.HelpTypes.Specialized: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=_USR&v={0}{1}", VersionForHelp(), language );
					case Global.HelpTypes.Custom: return Global.HelpURL + string.Format( "?p=USR&v={0}{1}", VersionForHelp(), language );
					default: return "http://docs.example/Help/Mail/v10/" + pageName + string.Format( "?p=USR&v={0}{1}", VersionForHelp(), language );
				}
			}
		}
		
		/// <summary>
		/// Major.minor.build of the executing assembly with the revision dropped; for example,
		/// version 10.2.5.1234 gives "10.2.5".
		/// </summary>
		public static string VersionForHelp()
		{
			return Assembly.GetExecutingAssembly().GetName( false ).Version.ToString( 3 );
		}
	}
}
