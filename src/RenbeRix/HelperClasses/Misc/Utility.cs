/*
 * Gathers static helpers for the web UI and its logging: selecting items in drop-down lists,
 * mapping request strings to sort and list enums, building an RFC 822 style date, checking folder
 * paths against protected and already-used locations, and building help links. Each logging method
 * formats an entry, takes a lock object, and appends to a file named by type and day in
 * App_Data\Logs. The two LogError overloads share one lock object, and every other log has its
 * own. The first writer to find that folder missing creates it and moves every *.txt file under
 * App_Data whose path contains "log" into it. GetLogFilesSender and SearchLogFiles read those
 * daily files back, choosing them by last write time and by a fragment of the file name.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using EvbeDex;
using EvbeDex.Compression.Zip;
using EvbeDex.Common.ExtensionMethods;
using EvbeDex.Common.ZallaLioLogAnalyzer;
using EvbeDex.Web;
using ZallaLio.Common;
using RenbeRix.HelperClasses.FileStorage;
using EvbeDex.ZallaLio.MailStore.Zip;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.FileStorage;

namespace RenbeRix.HelperClasses.Misc
{
    /// <summary>
    /// Holds no instance state; the only shared state is the static log paths and the lock objects
    /// declared beside the logging methods.
    /// </summary>
    public static class Utility
    {
        #region Methods

        #region (public) static void SetComboBoxText(DropDownList lb, string text, bool caseSensitive, bool createIfNotFound)

        /// <summary>
        /// Marks every item whose Text matches as selected and clears Selected on all others. When
        /// nothing matches and createIfNotFound is set, text is inserted at the top and selected.
        /// Unlike SetComboBoxValue it returns nothing.
        /// </summary>
        public static void SetComboBoxText(DropDownList lb, string text, bool caseSensitive, bool createIfNotFound)
        {
            // Set once any item matches; below it decides whether the text has to be inserted.
            bool removeFoundItem = false;
            if (caseSensitive)
            {
                foreach (ListItem li in lb.Items)
                {
                    if (li.Text == text)
                    {
                        li.Selected = true;
                        removeFoundItem = true;
                    }
                    else
                        li.Selected = false;
                }
            }
            else
            {
                foreach (ListItem li in lb.Items)
                {
                    // EqualsInvariant serves the branch where caseSensitive is false, in place of
                    // the == comparison used above.
                    if (li.Text.EqualsInvariant(text))
                    {
                        li.Selected = true;
                        removeFoundItem = true;
                    }
                    else
                        li.Selected = false;
                }

            }

            if (!removeFoundItem && createIfNotFound)
            {
                // Inserting at index 0 and then setting SelectedIndex = 0 makes the new entry
                // first and selected; the loop has already cleared Selected on every existing
                // item.
                lb.Items.Insert(0, text );
                lb.SelectedIndex = 0;
            }
        }

        #endregion

        #region (public) static bool SetComboBoxValue(DropDownList lb, string val, bool caseSensitive, bool createIfNotFound)

        /// <summary>
        /// Same matching as SetComboBoxText, but against item Value, using one String.Compare call
        /// with ignoreCase = !caseSensitive under the invariant culture.
        /// </summary>
        public static bool SetComboBoxValue(DropDownList lb, string val, bool caseSensitive, bool createIfNotFound)
        {
            bool foundItem = false;
            foreach (ListItem li in lb.Items)
            {
                // Example: with caseSensitive false, an item value "Inbox" matches val "INBOX"
                // because Compare returns 0.
                if (String.Compare(li.Value, val, !caseSensitive, CultureInfo.InvariantCulture) == 0)
                {
                    li.Selected = true;
                    foundItem = true;
                }
                else
                    li.Selected = false;
            }

            if (!foundItem && createIfNotFound)
            {
                lb.Items.Insert(0, val);
                lb.SelectedIndex = 0;
            }

            // foundItem stays false after an insert, so callers can tell a created entry from one
            // that already existed.
            return foundItem;
        }

        #endregion

        #region (public) static MessageSortType GetMessageSortType(string sortString)

        /// <summary>
        /// Maps a sort keyword to MessageSortType, testing the keywords in order with
        /// EqualsInvariant; null or any unrecognised string, such as "date" or "", falls back to
        /// Date.
        /// </summary>
        public static MessageSortType GetMessageSortType(string sortString)
        {
            MessageSortType type = MessageSortType.Date;
            if (sortString != null)
            {
                if (sortString.EqualsInvariant("from"))
                {
                    type = MessageSortType.From;
                }
                else if (sortString.EqualsInvariant("size"))
                {
                    type = MessageSortType.Size;
                }
                else if (sortString.EqualsInvariant("subject"))
                {
                    type = MessageSortType.Subject;
                }
                else if (sortString.EqualsInvariant("to"))
                {
                    type = MessageSortType.To;
                }
                else if (sortString.EqualsInvariant("attachmentstring"))
                {
                    type = MessageSortType.AttachmentString;
                }
            }

            return type;
        }

        #endregion

        #region (private) static string GetCurrentPage()
        /// <summary>
        /// Returns the URL to record in log entries: empty outside a request, otherwise the current
        /// URL. On frmError.aspx with a referrer, it returns the referrer, so the page that led to
        /// the error page is logged instead of the error page itself.
        /// </summary>
        private static string GetCurrentPage()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return string.Empty;

            string currentUrl = context.Request.Url.ToString();
            string referrer = context.Request.UrlReferrer != null ? context.Request.UrlReferrer.ToString() : string.Empty;

            // An absent referrer becomes an empty string and fails HasValue, so a direct hit on
            // frmError.aspx logs its own URL.
            if (referrer.HasValue() && currentUrl.ContainsInvariant("frmError.aspx"))
                return referrer;

            return currentUrl;
        }
        #endregion

        #region (public) static void LogError(Exception ex, string note)
        /// <summary>
        /// Both LogError overloads use this one object because they append to the same daily
        /// ErrorLog file.
        /// </summary>
        private static readonly object _logLockObject = new object();
        /// <summary>
        /// Resolved once when the type is loaded, from WebPath.PhysicalAppPath. The trailing
        /// separator lets file names be appended by plain concatenation, as in _appDataLogPath +
        /// name.
        /// </summary>
        private static readonly string _appDataLogPath = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Logs") + Path.DirectorySeparatorChar;
        /// <summary>
        /// Parent of the log folder; it is searched recursively for older log files on the run that
        /// creates that folder.
        /// </summary>
        private static readonly string _appDataPath = Path.Combine(WebPath.PhysicalAppPath, "App_Data") + Path.DirectorySeparatorChar;

        /// <summary>
        /// Writes an entry to ErrorLog yyyy.MM.dd.txt holding the user, the timestamp, the page
        /// (followed by a line break only when a page is known), the exception's ToString and the
        /// note. Failures inside the try are swallowed, so I/O errors do not reach the caller's
        /// error handling.
        /// </summary>
        public static void LogError(Exception ex, string note)
        {
            // A null exception is replaced with a placeholder, so the entry still records that an
            // error occurred.
            if (ex == null)
                ex = new Exception("Null exception (likely a 404 or something else produced by IIS)");

            // ThreadAbortException is dropped without logging; in ASP.NET it can be raised by
            // Response.Redirect and Response.End during normal flow.
            if (ex is System.Threading.ThreadAbortException)
                return;

            // An anonymous request is logged as "unknown" here, whereas the note-only overload
            // leaves the user empty.
            string user = (Global.CurrentUser == null) ? "unknown" : Global.CurrentUser.EmailAddress;
            string page = GetCurrentPage();
            string log = string.Format("[CurrentUser: {0}]\r\n[{1}]\r\n{2}{3}\r\n{4}\r\n{5}", user, DateTime.Now,
                                     page, (page.HasValue() ? "\r\n" : string.Empty), ex, note);

            using (_logLockObject.FullLock())
            {
                try
                {
                    // The log folder is created lazily. On the run that creates it, each *.txt
                    // under App_Data at any depth whose path contains "log" is moved in, flattened
                    // to its bare file name, so files with the same name from different subfolders
                    // overwrite one another.
                    if (!Directory.Exists(_appDataLogPath))
                    {
                        Directory.CreateDirectory(_appDataLogPath);
                        List<string> textFiles = Directory.GetFiles(_appDataPath, "*.txt", SearchOption.AllDirectories).Where(p => p.ContainsInvariant("log")).ToList();
                        foreach (string file in textFiles)
                        {
                            string destinationFile = _appDataLogPath + Path.GetFileName(file);
                            // Copy with overwrite followed by Delete acts as a move. An exception
                            // here skips the remaining files and the entry write below.
                            File.Copy(file, destinationFile, true);
                            File.Delete(file);
                        }
                    }

                    // Append mode creates the day's file when needed and adds to its end; the date
                    // in the name starts a new file for each local calendar day.
                    using (StreamWriter sw = new StreamWriter(string.Format("{0}ErrorLog {1:yyyy.MM.dd}.txt", _appDataLogPath, DateTime.Now), true))
                    {
                        // Trim strips leading and trailing whitespace from the whole entry, such
                        // as the line break left by an empty note; the ======= line separates
                        // entries.
                        sw.Write("=======\r\n" + log.Trim() + "\r\n");
                    }
                }
                catch
                {
                    //Do nothing
                }
            }
        }

        /// <summary>
        /// Note-only variant used when there is no exception. It shares the file, the lock and the
        /// folder move with LogError, but the entry is not trimmed and an unknown user is written
        /// as an empty name.
        /// </summary>
        public static void LogError(string note)
        {
            string user = (Global.CurrentUser == null) ? string.Empty : Global.CurrentUser.EmailAddress;
            string page = GetCurrentPage();
            string log = string.Format("[CurrentUser: {0}]\r\n[{1}]\r\n{2}{3}\r\n{4}", user, DateTime.Now, page,
                                       (page.HasValue() ? "\r\n" : string.Empty), note);
            using (_logLockObject.FullLock())
            {
                try
                {
                    if (!Directory.Exists(_appDataLogPath))
                    {
                        Directory.CreateDirectory(_appDataLogPath);
                        List<string> textFiles = Directory.GetFiles(_appDataPath, "*.txt", SearchOption.AllDirectories).Where(p => p.ContainsInvariant("log")).ToList();
                        foreach (string file in textFiles)
                        {
                            string destinationFile = _appDataLogPath + Path.GetFileName(file);
                            File.Copy(file, destinationFile, true);
                            File.Delete(file);
                        }
                    }

                    using (StreamWriter sw = new StreamWriter(string.Format("{0}ErrorLog {1:yyyy.MM.dd}.txt", _appDataLogPath, DateTime.Now), true))
                    {
                        sw.Write("=======\r\n" + log + "\r\n");
                    }
                }
                catch
                {
                    //Do nothing
                }
            }
        }
        #endregion

        #region (public) static void AddEWSLog(string logText)
        /// <summary>
        /// Separate from the error-log lock because this log has its own daily file; AutoDiscover,
        /// SOAP web service and debug logging repeat the same pattern with their own locks.
        /// </summary>
        private static readonly object _ewsLogLockObj = new object();
        
        /// <summary>
        /// Appends a single timestamped line to EWSLog yyyy.MM.dd.txt under _ewsLogLockObj.
        /// </summary>
        public static void AddEWSLog(string logText)
		{
			string file = string.Format(@"{0}EWSLog {1:yyyy.MM.dd}.txt", _appDataLogPath, DateTime.Now);
			// HH is the 24-hour hour and tt adds the AM/PM designator, e.g. "14:05:09 PM - text".
			string log = string.Format(@"{0:HH:mm:ss tt} - {1}" + "\r\n", DateTime.Now, logText);
			
			using (_ewsLogLockObj.FullLock())
			{
				try
				{
					// Same one-time move of older *.txt log files into App_Data\Logs as in
					// LogError; whichever log writer first finds the folder missing performs it.
					if (!Directory.Exists(_appDataLogPath))
					{
						Directory.CreateDirectory(_appDataLogPath);
						List<string> textFiles = Directory.GetFiles(_appDataPath, "*.txt", SearchOption.AllDirectories).Where(p => p.ContainsInvariant("log")).ToList();
						foreach (string sourceFile in textFiles)
						{
							string destinationFile = _appDataLogPath + Path.GetFileName(sourceFile);
							File.Copy(sourceFile, destinationFile, true);
							File.Delete(sourceFile);
						}
					}

					using (StreamWriter sw = new StreamWriter(file, true))
					{
						sw.Write(log);
					}
				}
				catch
				{
					//Do nothing
				}
			}
		}
		#endregion

        #region (public) static void AddAutoDiscoverLog(string logText)
        private static readonly object _autoDiscoverLockObj = new object();
        
        /// <summary>
        /// Same as AddEWSLog, but writes to AutoDiscoverLog yyyy.MM.dd.txt under its own lock.
        /// </summary>
        public static void AddAutoDiscoverLog(string logText)
        {
            string file = string.Format(@"{0}AutoDiscoverLog {1:yyyy.MM.dd}.txt", _appDataLogPath, DateTime.Now);
            string log = string.Format(@"{0:HH:mm:ss tt} - {1}" + "\r\n", DateTime.Now, logText);
			
            using (_autoDiscoverLockObj.FullLock())
            {
                try
                {
                    if (!Directory.Exists(_appDataLogPath))
                    {
                        Directory.CreateDirectory(_appDataLogPath);
                        List<string> textFiles = Directory.GetFiles(_appDataPath, "*.txt", SearchOption.AllDirectories).Where(p => p.ContainsInvariant("log")).ToList();
                        foreach (string sourceFile in textFiles)
                        {
                            string destinationFile = _appDataLogPath + Path.GetFileName(sourceFile);
                            File.Copy(sourceFile, destinationFile, true);
                            File.Delete(sourceFile);
                        }
                    }

                    using (StreamWriter sw = new StreamWriter(file, true))
                    {
                        sw.Write(log);
                    }
                }
                catch
                {
                    //Do nothing
                }
            }
        }
        #endregion

        #region (public) static void AddSOAPWebServiceLog(string logText)
        private static readonly object _soapWebServiceLockObj = new object();

        /// <summary>
        /// Same as AddEWSLog, but writes to SOAPWebServiceLog yyyy.MM.dd.txt under its own lock.
        /// </summary>
        public static void AddSOAPWebServiceLog(string logText)
        {
            string file = string.Format(@"{0}SOAPWebServiceLog {1:yyyy.MM.dd}.txt", _appDataLogPath, DateTime.Now);
            string log = string.Format(@"{0:HH:mm:ss tt} - {1}" + "\r\n", DateTime.Now, logText);

            using (_soapWebServiceLockObj.FullLock())
            {
                try
                {
                    if (!Directory.Exists(_appDataLogPath))
                    {
                        Directory.CreateDirectory(_appDataLogPath);
                        List<string> textFiles = Directory.GetFiles(_appDataPath, "*.txt", SearchOption.AllDirectories).Where(p => p.ContainsInvariant("log")).ToList();
                        foreach (string sourceFile in textFiles)
                        {
                            string destinationFile = _appDataLogPath + Path.GetFileName(sourceFile);
                            File.Copy(sourceFile, destinationFile, true);
                            File.Delete(sourceFile);
                        }
                    }

                    using (StreamWriter sw = new StreamWriter(file, true))
                    {
                        sw.Write(log);
                    }
                }
                catch
                {
                    //Do nothing
                }
            }
        }
        #endregion

        #region (public) static FileSenderBasedOnStream GetLogFilesSender(DateTime start, DateTime end, string type)
        /// <summary>
        /// Zips each file in the log folder whose last write time lies within start to end
        /// inclusive and whose name contains type, and returns a sender over an open read stream of
        /// that zip. A daily file keeps being written through its day, so it is chosen by last
        /// write time, not by the date in its name. Example: type "DebugLog" picks only the debug
        /// logs.
        /// </summary>
        public static FileSenderBasedOnStream GetLogFilesSender(DateTime start, DateTime end, string type)
        {
            var since = new DirectoryInfo(_appDataLogPath);
            var filesToSend = since.GetFiles().Where(file => file.LastWriteTime >= start && file.LastWriteTime <= end && file.Name.ContainsInvariant(type));

            // The zip has a fixed name per type under BaseDirectory\MailProcessing, so an earlier
            // zip of the same type is deleted before a new one is written.
            var fileName = string.Format("{0}-logs.zip", type);
            var directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailProcessing");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            string tempFilePath = Path.Combine(directory, fileName);
            if (File.Exists(tempFilePath))
            {
                File.Delete(tempFilePath);
            }

            // An empty selection is passed as an empty list; the existence check below handles the
            // case where no zip file results.
            ZipHelper.ZipFiles(filesToSend.Select(file => file.FullName).ToList(), tempFilePath);

            if (!File.Exists(tempFilePath))
            {
                return null;
            }

            var stream = File.OpenRead(tempFilePath);
            // The open stream, its length, the temp path and the display name are passed to the
            // returned sender together with a true flag.
            return new FileSenderBasedOnStream(stream, stream.Length, tempFilePath, fileName, true);
        }

        /// <summary>
        /// Uses the same file selection as GetLogFilesSender and runs LogAnalyzer.Search on each
        /// file. Returns every resulting line, prefixed with its file's last write date as
        /// [yyyy.MM.dd].
        /// </summary>
        public static string SearchLogFiles(DateTime start, DateTime end, string type, string query)
        {
            var since = new DirectoryInfo(_appDataLogPath);
            var filesToSearch = since.GetFiles().Where(file => file.LastWriteTime >= start && file.LastWriteTime <= end && file.Name.ContainsInvariant(type));
            StringBuilder retVal = new StringBuilder();

            foreach (var file in filesToSearch)
            {
                StringBuilder line = null;
                var log = new LogAnalyzer(file.FullName); 
                line = log.Search(query);
                // Keeps only the last 1,048,576 characters of each file's result. Example: a
                // 1,500,000-character result keeps characters from index 451,424 on, so the first
                // kept line may begin mid-line.
                using (StringReader reader = new StringReader(line.Length > 1048576 ? line.ToString(line.Length - 1048576, 1048576) : line.ToString()))
                {
                    string result;
                    while ((result = reader.ReadLine()) != null)
                    {
                        // The prefix is the file's last write date, not the entry's own time, so
                        // every line from one file carries the same date.
                        result = string.Format("[{0:yyyy.MM.dd}] {1}\r\n", file.LastWriteTime, result);
                        retVal.Append(result);
                    }
                }
              
            }

            return retVal.ToString();
        }
        #endregion

        #region (public) static void AddDebugLog(string logText)
        private static readonly object _debugLogLockObj = new object();
        
        /// <summary>
        /// Same as AddEWSLog, but writes to DebugLog yyyy.MM.dd.txt under its own lock.
        /// </summary>
        public static void AddDebugLog(string logText)
        {
            string file = string.Format(@"{0}DebugLog {1:yyyy.MM.dd}.txt", _appDataLogPath, DateTime.Now);
            string log = string.Format(@"{0:HH:mm:ss tt} - {1}" + "\r\n", DateTime.Now, logText);

            using (_debugLogLockObj.FullLock())
            {
                try
                {
                    if (!Directory.Exists(_appDataLogPath))
                    {
                        Directory.CreateDirectory(_appDataLogPath);
                        List<string> textFiles = Directory.GetFiles(_appDataPath, "*.txt", SearchOption.AllDirectories).Where(p => p.ContainsInvariant("log")).ToList();
                        foreach (string sourceFile in textFiles)
                        {
                            string destinationFile = _appDataLogPath + Path.GetFileName(sourceFile);
                            File.Copy(sourceFile, destinationFile, true);
                            File.Delete(sourceFile);
                        }
                    }

                    using (StreamWriter sw = new StreamWriter(file, true))
                    {
                        sw.Write(log);
                    }
                }
                catch
                {
                    //Do nothing
                }
            }
        }
        #endregion

        #region (public) static ListTypes GetListType(string s)

        /// <summary>
        /// Picks a list type by substring, checking digest, then kill, then poster; null or no
        /// match gives ListSubscribers. Example: "digestposter" returns DigestSubscribers because
        /// digest is tested first.
        /// </summary>
        public static ListTypes GetListType(string s)
        {
            if (s == null)
            {
                return ListTypes.ListSubscribers;
            }

            if (s.IndexOfInvariant("digest") > -1)
            {
                return ListTypes.DigestSubscribers;
            }

            if (s.IndexOfInvariant("kill") > -1)
            {
                return ListTypes.KillList;
            }

            if (s.IndexOfInvariant("poster") > -1)
            {
                return ListTypes.PosterList;
            }

            return ListTypes.ListSubscribers;
        }

        #endregion

        #region (public) static string GetRfc822Date()

        /// <summary>
        /// Builds local time as "ddd, d MMM yyyy HH:mm:ss" followed by a signed hhmm offset. An
        /// offset of +1 hour gives "01" plus "00", then the "+" prefix, giving "+0100". For -5
        /// hours, d2 renders the hours as "-05", giving "-0500" with no added sign.
        /// </summary>
        public static string GetRfc822Date()
        {
            // The offset is taken for DateTime.Now, so it reflects daylight saving in effect at
            // that moment.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            string timeZone = $"{offset.Hours:d2}{Math.Abs(offset.Minutes):d2}";
            if (!timeZone.StartsWith("-")) timeZone = "+" + timeZone;

            return GetEnglishDate(DateTime.Now) + " " + timeZone;
        }

        #endregion

        #region (private) static string GetEnglishDay(DateTime date)

        /// <summary>
        /// Fixed English abbreviations keep the date text the same under any current culture; every
        /// DayOfWeek value has its own case.
        /// </summary>
        private static string GetEnglishDay(DateTime date)
        {
            switch (date.DayOfWeek)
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

        #endregion

        #region (private) static string GetEnglishMonth(DateTime date)

        /// <summary>
        /// date.Month is always 1 to 12, so each month has its own case and the default is not
        /// reached.
        /// </summary>
        private static string GetEnglishMonth(DateTime date)
        {
            switch (date.Month)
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

        #endregion

        #region (private) static string GetEnglishDate(DateTime date)

        /// <summary>
        /// Only the year and time go through the invariant culture; the day and month names come
        /// from the lookups, and the day number is unpadded, e.g. "5" not "05".
        /// </summary>
        private static string GetEnglishDate(DateTime date)
        {
            return string.Format("{0}, {1} {2} {3}", GetEnglishDay(date), date.Day, GetEnglishMonth(date), date.ToString("yyyy HH\\:mm\\:ss",CultureInfo.InvariantCulture));
        }

        #endregion

        #region (public) static bool IsProtectedFolder(string path)

        /// <summary>
        /// Returns true for paths under the system folder or starting with c:\windows or c:\winnt,
        /// compared in lower case. Rooted paths are first resolved with GetFullPath, so ".."
        /// segments are collapsed before the prefix test. Relative paths are compared exactly as
        /// given.
        /// </summary>
        public static bool IsProtectedFolder(string path)
        {
            if (Path.IsPathRooted(path)) path = Path.GetFullPath(path);
            path = path.ToLower(CultureInfo.InvariantCulture);
            string systemFolderPath =
                Environment.GetFolderPath(Environment.SpecialFolder.System).ToLower(CultureInfo.InvariantCulture);

            // An empty system folder path would make StartsWith match every path, hence the length
            // check first.
            if (systemFolderPath.Trim().Length > 0 && path.StartsWith(systemFolderPath))
                return true;

            if (path.StartsWith("c:\\windows"))
                return true;

            if (path.StartsWith("c:\\winnt"))
                return true;

            return false;
        }

        #endregion
        
        #region (public) static bool IsFolderInUse(UserData currentUser, string path, out string otherSiteName, out string otherSitePath)

        /// <summary>
        /// Compares path with each domain path listed for currentUser, both lower-cased, trimmed
        /// and split on the directory separator. A domain uses the folder when both paths are equal
        /// at the same depth, or when one is a segment-wise prefix of the other. The first such
        /// domain's name and original path go to the out parameters.
        /// </summary>
        public static bool IsFolderInUse(UserData currentUser, string path, out string otherSiteName, out string otherSitePath)
        {
            char[] separators = new char[] {Path.DirectorySeparatorChar};
            string lowerPath = path.Trim().ToLower(CultureInfo.InvariantCulture);
            string[] pathParts = lowerPath.Split(separators);

            foreach (DomainData domain in RemoteWrapper.ListDomains(currentUser))
            {
                string currDomainPath = domain.Path.Trim().ToLower(CultureInfo.InvariantCulture);
                string[] currDomainPathParts = currDomainPath.Split(separators);

                // Starts as in use and is cleared on the first differing segment, so a domain
                // whose compared segments all agree is reported.
                bool inUse = true;
                if (pathParts.Length == currDomainPathParts.Length)
                {
                    // At equal depth the whole strings must match exactly; empty segments are not
                    // skipped here.
                    if (lowerPath != currDomainPath)
                        inUse = false;
                }
                else if (pathParts.Length < currDomainPathParts.Length)
                {
                    for (int i = 0; i < pathParts.Length; i++)
                    {
                        // Empty segments from leading, trailing or doubled separators are skipped,
                        // not counted as differences. Example: c:\mail against domain
                        // c:\mail\site1 compares "c:" and "mail", both equal, so the folder is in
                        // use as the domain's parent.
                        if (pathParts[i].Length > 0 && currDomainPathParts[i].Length > 0 &&
                            pathParts[i] != currDomainPathParts[i])
                        {
                            inUse = false;
                            break;
                        }
                    }
                }
                else
                {
                    // Here path is deeper, so only the domain's segments are compared:
                    // c:\mail\site1\sub is in use by domain c:\mail\site1.
                    for (int i = 0; i < currDomainPathParts.Length; i++)
                    {
                        if (pathParts[i].Length > 0 && currDomainPathParts[i].Length > 0 &&
                            pathParts[i] != currDomainPathParts[i])
                        {
                            inUse = false;
                            break;
                        }
                    }
                }

                if (inUse)
                {
                    otherSiteName = domain.Name;
                    otherSitePath = domain.Path;
                    return true;
                }
            }

            // When no domain matches, both out parameters are empty strings rather than null.
            otherSiteName = string.Empty;
            otherSitePath = string.Empty;
            return false;
        }
	
        #endregion

		#region (public) static string Concat(string[] strings, string delimiter, bool trim)

		/// <summary>
		/// Joins the items with delimiter placed only between them, trimming each item when trim is
		/// set; an empty array gives "". Example: {" a ", "b"}, ",", true gives "a,b".
		/// </summary>
		public static string Concat(string[] strings, string delimiter, bool trim)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < strings.Length; i++)
			{
				sb.Append(trim ? strings[i].Trim() : strings[i]);
				if (i < strings.Length - 1)
					sb.Append(delimiter);
			}
			return sb.ToString();
		}
		#endregion

		#region (public) static string[] Split(string str, char delimiter, bool trim)

		/// <summary>
		/// String.Split keeps empty entries, so "a,,b" on ',' gives three items; trim strips
		/// whitespace from each item but drops none.
		/// </summary>
		public static string[] Split(string str, char delimiter, bool trim)
		{
			string[] splits = str.Split(delimiter);
			if (!trim) return splits;
			for (int i = 0; i < splits.Length; i++)
				splits[i] = splits[i].Trim();
			return splits;
		}

		#endregion

        #region (public) static string GetHelpUrl()

        /// <summary>
        /// Builds the help link from the user's role and the configured help type. System admins
        /// get p=SA, domain admins p=DA, and everyone else p=USR. Specialized adds an underscore
        /// before the page code, and Custom replaces the default base with Global.HelpURL. Every
        /// link carries the three-part assembly version and the current culture.
        /// </summary>
        public static string GetHelpUrl()
        {
            string defaultUrl = "http://help.example/mail/v15/Default.aspx";
            // CultureInfo renders as its name, e.g. "&lang=en-US".
            string cultureInfo = string.Format("&lang={0}", Thread.CurrentThread.CurrentCulture);

            // When an admin who is not a system admin is logged in, the choice falls to the same
            // DA or USR rules used below when no admin is present, based on Global.CurrentUser.
            if (Global.CurrentAdmin != null)
            {
                if (Global.CurrentAdmin.SecurityFlags.IsSystemAdmin)
                {
                    switch (Global.HelpType_SA)
                    {
                        case Global.HelpTypes.Full:
                            // Example: a system admin with Full help gets the default base +
                            // "?p=SA&v=" + the version + "&lang=" + the culture name.
                            return defaultUrl + "?p=SA&v=" + VersionForHelp() + cultureInfo;

                        case Global.HelpTypes.Specialized:
                            return defaultUrl + "?p=_SA&v=" + VersionForHelp() + cultureInfo;

                        case Global.HelpTypes.Custom:
                            return Global.HelpURL + "?p=SA&v=" + VersionForHelp() + cultureInfo;

                        default:
                            return defaultUrl + "?p=SA&v=" + VersionForHelp() + cultureInfo;
                    }
                }

                if (Global.CurrentUser != null && Global.CurrentUser.SecurityFlags.IsDomainAdmin)
                {
                    switch (Global.HelpType_DA)
                    {
                        case Global.HelpTypes.Full:
                            return defaultUrl + "?p=DA&v=" + VersionForHelp() + cultureInfo;

                        case Global.HelpTypes.Specialized:
                            return defaultUrl + "?p=_DA&v=" + VersionForHelp() + cultureInfo;

                        case Global.HelpTypes.Custom:
                            return Global.HelpURL + "?p=DA&v=" + VersionForHelp() + cultureInfo;

                        default:
                            return defaultUrl + "?p=DA&v=" + VersionForHelp() + cultureInfo;
                    }
                }

                switch (Global.HelpType_U)
                {
                    case Global.HelpTypes.Full:
                        return defaultUrl + "?p=USR&v=" + VersionForHelp() + cultureInfo;

                    case Global.HelpTypes.Specialized:
                        return defaultUrl + "?p=_USR&v=" + VersionForHelp() + cultureInfo;

                    case Global.HelpTypes.Custom:
                        return Global.HelpURL + "?p=USR&v=" + VersionForHelp() + cultureInfo;

                    default:
                        return defaultUrl + "?p=USR&v=" + VersionForHelp() + cultureInfo;
                }
            }

            if (Global.CurrentUser != null && Global.CurrentUser.SecurityFlags.IsDomainAdmin)
            {
                switch (Global.HelpType_DA)
                {
                    case Global.HelpTypes.Full:
                        return defaultUrl + "?p=DA&v=" + VersionForHelp() + cultureInfo;

                    case Global.HelpTypes.Specialized:
                        return defaultUrl + "?p=_DA&v=" + VersionForHelp() + cultureInfo;

                    case Global.HelpTypes.Custom:
                        return Global.HelpURL + "?p=DA&v=" + VersionForHelp() + cultureInfo;

                    default:
                        return defaultUrl + "?p=DA&v=" + VersionForHelp() + cultureInfo;
                }
            }

            switch (Global.HelpType_U)
            {
                case Global.HelpTypes.Full:
                    return defaultUrl + "?p=USR&v=" + VersionForHelp() + cultureInfo;

                case Global.HelpTypes.Specialized:
                    return defaultUrl + "?p=_USR&v=" + VersionForHelp() + cultureInfo;

                case Global.HelpTypes.Custom:
                    return Global.HelpURL + "?p=USR&v=" + VersionForHelp() + cultureInfo;

                default:
                    return defaultUrl + "?p=USR&v=" + VersionForHelp() + cultureInfo;
            }
        }

        /// <summary>
        /// ToString(3) keeps major.minor.build and drops the revision, so a.b.c.d becomes a.b.c.
        /// </summary>
        private static string VersionForHelp()
        {
            return Assembly.GetExecutingAssembly().GetName(false).Version.ToString(3);
        }

        #endregion
        #endregion
    }
}
