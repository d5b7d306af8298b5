using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using EvbeDex.Common;
using EvbeDex.ZallaLio.Remoting;
using RenbeRix.HelperClasses;
using EvbeDex.Web;
using MessagePartData = ZallaLio.Config.Messages.MessagePartData;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix
{
	/// <summary>
	/// Utility is used for commonly used methods
	/// It is provided an easy interface to log exceptions
	/// </summary>
	public class Utility  
	{		
		/// <summary>
		/// Sets Value of ComboBox case insensitive
		/// </summary>
		/// <param name="lb">Control</param>
		/// <param name="text">Text to Set</param>
		public static void SetComboBoxText(DropDownList lb, String text)
		{
			SetComboBoxText(lb, text, false, false);
		}
		

		/// <summary>
		/// Sets Value of Combobox
		/// </summary>
		/// <param name="lb">Combobox</param>
		/// <param name="text">Text to set</param>
		/// <param name="caseSensitive">Examine Case</param>
		public static void SetComboBoxText(DropDownList lb, String text, bool caseSensitive)
		{
			SetComboBoxText(lb, text, caseSensitive, false);
		}
		

		/// <summary>
		/// Sets Value of Combobox
		/// </summary>
		/// <param name="lb">Combobox</param>
		/// <param name="text">Text to set</param>
		/// <param name="caseSensitive">Examine Case</param>
		/// <param name="createIfNotFound">Create Item If It Does Not Exist</param>
		public static void SetComboBoxText(DropDownList lb, String text, bool caseSensitive, bool createIfNotFound)
		{
			bool blnFound = false;			
			// Every matching item is selected and every other item is cleared, so with duplicate
			// texts more than one item ends up marked Selected.
			if(caseSensitive)
			{
				foreach (ListItem li in lb.Items)
				{
					if(li.Text == text)
					{
						li.Selected = true;
						blnFound = true;
					}
					else
					{
						li.Selected = false;
					}
				}
			}
			else
			{
				foreach (ListItem li in lb.Items)
				{
					if(li.Text.ToLower() == text.ToLower())
					{
						li.Selected = true;
						blnFound = true;
					}
					else
					{
						li.Selected = false;
					}
				}
			}

			if(!blnFound)
			{
				if(createIfNotFound)
				{
					// A created item goes at the top with the text as both text and value, and it
					// becomes the selected item.
					lb.Items.Insert(0, text);
					lb.SelectedIndex = 0;
				}
			}
		}


		/// <summary>
		/// Sets Value of ComboBox case insensitive
		/// </summary>
		/// <param name="lb">Control</param>
		/// <param name="text">Text to Set</param>
		/// <returns>Returns value true if value was found</returns>
		public static bool SetComboBoxValue(DropDownList lb, String text)
		{
			return SetComboBoxValue(lb, text, false, false);
		}
		

		/// <summary>
		/// Sets Value of ComboBox
		/// </summary>
		/// <param name="lb">Control</param>
		/// <param name="text">Text to Set</param>
		/// <param name="caseSensitive">Examine Case</param>
		/// <returns>Returns value true if value was found</returns>
		public static bool SetComboBoxValue(DropDownList lb, String text, bool caseSensitive)
		{
			return SetComboBoxValue(lb, text, caseSensitive, false);
		}


		/// <summary>
		/// Sets Value of ComboBox
		/// </summary>
		/// <param name="lb">Control</param>
		/// <param name="text">Text to Set</param>
		/// <param name="caseSensitive">Examine Case</param>
		/// <returns>Returns value true if value was found</returns>
		public static bool SetComboBoxValue(DropDownList lb, string val, bool caseSensitive, bool createIfNotFound)
		{
			bool found = false;
			foreach (ListItem li in lb.Items)
			{
				// The third argument is ignoreCase, hence the negation.
				if(string.Compare(li.Value, val, !caseSensitive) == 0)
				{
					li.Selected = true;
					found = true;
				}
				else
				{
					li.Selected = false;
				}
			}

			if(!found)
			{
				if(createIfNotFound)
				{
					lb.Items.Insert(0, val);
					lb.SelectedIndex = 0;
				}
			}

			return found;
		}
		
		/// <summary>
		/// Get MessageSortType based on provided sort column
		/// </summary>
		/// <param name="sortString">Column to sort on</param>
		/// <returns>MessageSortType defined from the provided column</returns>
		public static MessageSortType GetMessageSortType(string sortString)
		{
			MessageSortType result = MessageSortType.Date;

			if(sortString == null) return result;

			// Unknown or null column names fall back to sorting by date.
			if(sortString.ToLower() == "from") result = MessageSortType.From;
			if(sortString.ToLower() == "size") result = MessageSortType.Size;
			if(sortString.ToLower() == "subject") result = MessageSortType.Subject;
			if(sortString.ToLower() == "to") result = MessageSortType.To;

			return result;
		}


		public static object LogLockObject = new object();


		/// <summary>
		/// Logs an exception to a file
		/// </summary>
		/// <param name="ex">Exception to log</param>
		/// <param name="note">Note to prepend to exception text before logging</param>
		public static void LogError(Exception ex, string note)
		{

			// Response.Redirect and Response.End abort the thread, which is normal flow, so it is
			// not logged.
			if(ex is System.Threading.ThreadAbortException) return;  // Kill threads don't return errors


			
			// This runs before the lock and outside the try, so a failure reading the current user
			// throws to the caller instead of being swallowed.
			string errText = "[CurrentUser: " +
				Global.CurrentUser.EmailAddress + "]\r\n[" +
				DateTime.Now + "]\r\n\r\n" +
				ex.ToString();

			// Keep others from writing at the same time
			lock(LogLockObject)
			{
				StreamWriter sw = null;

				try
				{
					// This produces one file per local calendar day, for example "Config\ErrorLog
					// 2009.03.03.txt" under the application root.
					string logFile = string.Format("{0}Config\\ErrorLog {1:yyyy.MM.dd}.txt", WebPath.PhysicalAppPath, DateTime.Now);
					sw = new StreamWriter(logFile, true);
					sw.Write("=======\r\n" + errText + "\r\n");
				}
				catch(Exception exp)
				{
					exp.ToString();   // Keeps silly VS line from bothering me.
				}
				finally
				{
					if(sw != null) sw.Close();
				}
			}
		}


		/// <summary>
		/// Formats a size value
		/// If the size is 0 "0" is displayed
		/// If the size is less than 1K (1024 bytes) "1 K" is displayed
		/// Otherwise k = SIZE/1024 where SIZE is formatted with commas 
		/// </summary>
		/// <param name="val">Size value in bytes</param>
		/// <param name="KB">value such as "KB" or "K"</param>
		public static string GetStatsString(Int32 val, string KB)
		{
			return GetStatsString((Int64)val, KB);
		}


		/// <summary>
		/// Formats a size value
		/// If the size is 0 "0" is displayed
		/// If the size is less than 1K (1024 bytes) "1 K" is displayed
		/// Otherwise k = SIZE/1024 where SIZE is formatted with commas
		/// </summary>
		/// <param name="val">Size value in bytes</param>
		/// <param name="KB">value such as "KB" or "K"</param>
		public static string GetStatsString(Int64 val, string KB)
		{
			// Zero shows "0"; anything from 1 to 1023 bytes rounds up to "1" so small items never
			// look empty. Larger values are truncated, for example 1536 bytes gives "1" and
			// 1048576 gives "1,024".
			if(val == 0) return "0 " + KB;
			if(val < 1024) return "1 " + KB;
			return string.Format("{0:n0} {1}", val/1024, KB);
		}


		public static string[] GetEmailArray(string toText)
		{
			toText = toText.Replace('<', ' ').Replace('>', ' ').Replace(',', ' ').Replace(';', ' ').Replace('\"', ' ');
			string[] toArray = toText.Split(' ');
			System.Collections.ArrayList toArrayList = new System.Collections.ArrayList();
			foreach(string workString in toArray)
			{
				if(workString.IndexOf('@') > -1 && Parser.VerifyEmail(workString))
					toArrayList.Add(workString);
			} // next workString

			return (string[])toArrayList.ToArray(typeof(string));
		}


		public static ListTypes GetListType(string s)
		{
			ListTypes ret;
			if (s == null) ret = ListTypes.ListSubscribers;
			else
			{
				s = s.ToLower();
				// Substrings are tested in priority order, so a value containing both "digest" and
				// "kill" maps to DigestSubscribers.
				if (s.IndexOf("digest") > -1) ret = ListTypes.DigestSubscribers;
				else if (s.IndexOf("kill") > -1) ret = ListTypes.KillList;
				else if (s.IndexOf("poster") > -1) ret = ListTypes.PosterList;
				else ret = ListTypes.ListSubscribers;
			}
			return ret;
		}


		/// <summary>
		/// Gets the byte array of the message part text
		/// </summary>
		/// <param name="part">Message part</param>
		/// <returns></returns>
		public static byte[] GetMessagePartBytes(MessagePartData part)
		{
			// The encoding is matched by substring, so "base64" or any quoted-printable label is
			// caught whatever its case.
			if(part.encoding.ToLower().IndexOf("base64") > -1)
			{
				return System.Convert.FromBase64String(part.text);
			}
			else if(part.encoding.ToLower().IndexOf("quoted") > -1)
			{
				return MessagePartData.GetBytesFromQP(part.text, part.charSet);
			}

			// Unknown or invalid charset names leave the system default encoding in place.
			Encoding textEnc = Encoding.Default;
			try
			{
                // just take the original character set, it can't be changed of neccessary here (we would only really change it when outputing the data back )
				textEnc = Encoding.GetEncoding(part.charSet); 
			}
			catch
			{
			}

			return textEnc.GetBytes(part.text);
		}

		/// <summary>
		/// Makes a string safe for saving into a filesystem
		/// Replaces:	\, /, :, *, ?, ", <, >, |
		/// With:		_
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string GetSafeFileName(string filename)
		{
			return GetSafeFileName(filename, '_');
		}


		/// <summary>
		/// Makes a string safe for saving into a filesystem
		/// Replaces:	\, /, :, *, ?, ", <, >, |
		/// With:		[param]
		/// </summary>
		/// <param name="filename"></param>
		/// <returns></returns>
		public static string GetSafeFileName(string filename, char c)
		{
			filename = filename.Replace('/', c).
				Replace('\\', c).
				Replace(':', c).
				Replace('*', c).
				Replace('?', c).
				Replace('\"', c).
				Replace('<', c).
				Replace('>', c).
				Replace('|', c);

			return filename;
		}
	
		/// <summary>
		/// Gets the current date in the RFC822 format with GMT offset for the service's timezone
		/// </summary>
		/// <returns></returns>
		public static string GetRFC822Date()
		{
			TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
			// Hours carry the sign and minutes are taken as absolute. For example, an offset of
			// -5:30 gives "-0530", and +2:00 gives "0200", which then becomes "+0200". For an
			// offset of -0:30 the hours are zero, so no minus is emitted and the result is
			// "+0030".
			string gmtOffset = string.Format("{0:d2}{1:d2}", ts.Hours, Math.Abs(ts.Minutes));
				if(!gmtOffset.StartsWith("-")) gmtOffset = "+" + gmtOffset;

			// Both calls read DateTime.Now separately, so near a daylight-saving change the offset
			// and the time can disagree.
			return string.Format("{0} {1}", GetEnglishDate(DateTime.Now), gmtOffset);
		}


        /// <summary>
        /// Parse the day of the week into its English equivalent
        /// </summary>
        /// <param name="date">DateTime to parse</param>
        /// <returns>DateTime day of week in English</returns>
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
                    return "Mon"; // hey it's a monday and a default
            }
		}


        /// <summary>
        /// Parse the month into its English equivalent
        /// </summary>
        /// <param name="date">DateTime to parse</param>
        /// <returns>Month of DateTime in English</returns>
        private static string GetEnglishMonth(DateTime date)
		{
			switch(date.Month)
			{
				case 1:  return "Jan";
				case 2:  return "Feb";
				case 3:  return "Mar";
				case 4:  return "Apr";
				case 5:  return "May";
				case 6:  return "Jun";
				case 7:  return "Jul";
				case 8:  return "Aug";
				case 9:  return "Sep";
				case 10: return "Oct";
				case 11: return "Nov";
				case 12: return "Dec";
				default: return "Jan";
			}
		}

		
		/// <summary>
		/// Gets the specified date as an English string
		/// </summary>
		/// <param name="date">Date object to get the English version of</param>
		/// <returns>Date string in English</returns>
		/// <remarks>Threadsafe</remarks>
		public static string GetEnglishDate(DateTime date)
		{
			return string.Format("{0}, {1} {2} {3}", 
                GetEnglishDay(date), 
                date.Day, 
                GetEnglishMonth(date), 
                date.ToString("yyyy HH\\:mm\\:ss"));
		}


		/// <summary>
		/// Checks the specified path to see if the End User agreed to the terms of use for this site 
		/// concerning root access
		/// 
		/// Thanks to those who reported this issue, we know a flaw was found in our integration of
		/// our terms of use into our program.  This check allows us not to break upgrades but still
		/// secure us and insure the information stored on a physical machine is not controlled by 
		/// someone other than the system administrator.
		/// </summary>
		/// <param name="path">Path to check</param>
		/// <returns></returns>
		public static bool IsProtectedFolder(string path)
		{
			if(Path.IsPathRooted(path)) path = Path.GetFullPath(path);
			path = path.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			// A blank system path is skipped, because StartsWith("") would flag every path.
			string special = System.Environment.GetFolderPath(Environment.SpecialFolder.System).ToLower(System.Globalization.CultureInfo.InvariantCulture);

			if(special.Trim().Length > 0)
			{
				if(path.StartsWith(special))
					return true;								
			} //end if special.Trim().Length > 0
			//set some define paths such as these which are everywhere
			if(path.StartsWith(@"c:\windows")) return true;
			if(path.StartsWith(@"c:\winnt"))   return true;				

			return false;
		}


		// We should be making this check before we ever attempt to make a domain of location root\blah\
		public static bool IsFolderInUse(UserData currentUser, string path, string currentDomain, out string otherSiteName, out string otherSitePath)
		{
			// Comparison is by segment and case-insensitive, so d:\Mail and d:\mail are treated as
			// the same folder.
			char[] delimiter = new char[] {Path.DirectorySeparatorChar}; 
			string targetPath = path.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string[] targetPathArray = targetPath.Split(delimiter);

			DomainData[] dData = RemoteWrapper.ListDomains(currentUser);
			foreach(DomainData dd in dData)
			{
				string thisPath = dd.path.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string[] thisPathArray = thisPath.Split(delimiter);

				bool sameSite = true;

				// Sites can't be split.
				if(targetPathArray.Length == thisPathArray.Length)
				{
					if(targetPath != thisPath)
					{
						sameSite = false;
					}				
				}
				// New Domain is a child.  Must be shorter than existing path.
				else if(targetPathArray.Length < thisPathArray.Length)
				{
					// Empty segments, from doubled or trailing separators, are skipped rather than
					// compared. For example, d:\mail\ splits into "d:", "mail", "", and the empty
					// tail matches anything.
					for(int i = 0; i < targetPathArray.Length; i++)
					{
						if(targetPathArray[i].Length > 0 && thisPathArray[i].Length > 0)
						{
							if(targetPathArray[i] != thisPathArray[i])
							{
								sameSite = false;
								break;
							}
						}
					}					
				}
				// New domain is a parent.  Must be longer than existing path.
				else 
				{
					// Path is longer, must be a parent
					for(int i = 0; i < thisPathArray.Length; i++)
					{
						if(targetPathArray[i].Length > 0 && thisPathArray[i].Length > 0)
						{
							if(targetPathArray[i] != thisPathArray[i])
							{
								sameSite = false;
								break;
							}
						}
					}					
				}

				// one of the two domains is a subpath of the other, not good.
				if(sameSite == true)
				{
					otherSiteName = dd.name;
					otherSitePath = dd.path;
					return true;
				}
			}

			otherSiteName = "";
			otherSitePath = "";
			return false;
		}


		public static MailListFileType ParseMailListFileType(string s)
		{
			s = s.ToLower();
			// The digest variants must be tested before plain "header" and "footer", because
			// "digestheader" also contains "header".
			if (s.IndexOf("digestheader") > -1) return MailListFileType.DigestHeader;
			else if (s.IndexOf("digestfooter") > -1) return MailListFileType.DigestFooter;
			else if (s.IndexOf("digestseparator") > -1) return MailListFileType.DigestSeparator;
			else if (s.IndexOf("header") > -1) return MailListFileType.Header;
			else if (s.IndexOf("footer") > -1) return MailListFileType.Footer;
			else if (s.IndexOf("help") > -1) return MailListFileType.HelpResponse;
			else if (s.IndexOf("subscribe") > -1) return MailListFileType.SubscribeResponse;
			else throw new Exception("Invalid MailListFileType: " + s);
		}


		/// <summary>
		/// Sorts a data table
		/// </summary>
		/// <param name="data">Data table to sort</param>
		/// <param name="sortString">String to order by</param>
		/// <returns>Sorted data table</returns>
		public static DataTable SortDataTable(DataTable data, string sortString)
		{
			// THis must be first
			string firstColumName = data.Columns[0].ColumnName;
			// The format has only one placeholder, so sortString is ignored here; the filter
			// compares a quoted literal with itself and is always true, so Select returns every
			// row and only the sort expression takes effect.
			string filterString = string.Format("'{0}' = '{0}'", firstColumName, sortString);

			DataRow[] sortedRows = data.Select(filterString, sortString);

			DataTable newTable = new DataTable("data2");

			bool hasRankColumn = true;
			// The rank column is detected only when it is the first column. A "rank" column in any
			// other position would collide with the one added here.
			if(data.Columns[0].ColumnName.ToLower() != "rank")
			{
				newTable.Columns.Add("rank", typeof(Int32));
				hasRankColumn = false;
			}

			foreach(DataColumn dc in data.Columns)
			{
				newTable.Columns.Add(dc.ColumnName, dc.DataType);
			}

			// Ranks are 1-based and follow the sorted order. For example, three rows sorted by
			// size descending get 1, 2, 3 from largest to smallest.
			int rankNum = 1;
			foreach(DataRow dr in sortedRows)
			{
				DataRow newDR = newTable.NewRow();
				newDR["rank"] = rankNum;
				if(hasRankColumn)
				{
					// Column 0 is the existing rank and is overwritten with the new position, so
					// copying starts at 1 and indexes line up one-to-one.
					for(int i = 1; i < dr.ItemArray.Length; i++)
					{
						newDR[i] = dr[i];
					}				
				}
				else
				{
					// A rank column was prepended, so every source column shifts right by one in
					// the new table.
					for(int i = 0; i < dr.ItemArray.Length; i++)
					{
						newDR[i + 1] = dr[i];
					}
				}
				newTable.Rows.Add(newDR);
				rankNum++;
			}
			
			// The source table is disposed, so callers must use only the returned table
			// afterwards.
			data.Dispose();

			return newTable;
		}


		/// <summary>
		/// Concatenates an array of strings together by the specified delimiter
		/// </summary>
		/// <param name="strings">String[] to concat</param>
		/// <param name="trim">True if the strings in the array should be trimmed</param>
		/// <returns></returns>
		public static string Concat(string[] strings, string delimiter, bool trim)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			
			for(int i = 0; i < strings.Length; i++)
			{
				// A delimiter is added only between items, so an empty array gives an empty
				// string.
				if(trim) sb.Append(strings[i].Trim());
				else sb.Append(strings[i]);

				if(i < strings.Length - 1)
				{
					sb.Append(delimiter);
				}
			}
			return sb.ToString();
		}


		/// <summary>
		/// Splits the specified string by the specified delimintor
		/// </summary>
		/// <param name="str">String to split</param>
		/// <param name="delimiter">Character to split string on</param>
		/// <param name="trim">Trim the strings after splitting</param>
		/// <returns>String[] of the split values</returns>
		public static string[] Split(string str, char delimiter, bool trim)
		{
			string[] splitStrings = str.Split(new char[] {delimiter});

			if(trim)
			{
				for(int i = 0; i < splitStrings.Length; i++)
				{
					splitStrings[i] = splitStrings[i].Trim();
				}
			}

			return splitStrings;

		}

	}  // end class Utility
} // end namespace RenbeRix
