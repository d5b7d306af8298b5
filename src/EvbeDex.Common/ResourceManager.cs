using System;
using System.Collections;
using System.Threading;
using System.Web;

namespace EvbeDex.Common
{
	#region ResourceManager
	/// <summary>
	/// Loads the language XML files and looks up localized strings by ID.
	/// </summary>
	public class ResourceManager : IDisposable
	{
		static private ReaderWriterLock rwl = new ReaderWriterLock();

		private  string LangFolder = string.Empty;

		private System.IO.FileSystemWatcher fsw;

		private  Hashtable HTLanguages = new Hashtable(16);
			
		private  bool Reload = false;

		private static ResourceManager _mrm;

		private static string languageFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Skins", "_languages");

		/// <summary>
		/// Gets the shared resource manager for the application's language folder.
		/// </summary>
		public static ResourceManager MRM
		{
			get
			{
				object _o = null;
				_o = _mrm;
				
				if (_o == null)
				{
					_mrm = new ResourceManager(languageFolder);
					_o = _mrm;
				}

				return (ResourceManager) _o;
			}
		}

		/// <summary>
		/// Reads the language files from this folder under the program's folder from now on.
		/// </summary>
		public static void SetRelativeLanguageFolder(string folder)
		{
			languageFolder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
			ResourceManager mrm = _mrm;
			_mrm = null;
			if (mrm != null)
				mrm.Dispose();
		}

		/// <summary>
		/// Loads the language files of the shared resource manager now.
		/// </summary>
		public static void EnsureLoaded()
		{
			ResourceManager mrm = MRM;
		}

		/// <summary>
		/// The copyright line of the pages, after "Copyright ".
		/// </summary>
		public static string CopyrightHtml
		{
			get { return "&copy; 2003-" + DateTime.Now.Year + " Northwind Software Inc.  All Rights Reserved."; }
		}

		/// <summary>
		/// Gets a resource string, or the ID itself if no string is present.
		/// </summary>
		/// <param name="id">Resource ID to look up.</param>
		/// <returns>String associated with the ID, or the ID.</returns>
		public static string GetGlobalResourceStringNoReplaceIfNotPresent(string id)
		{
			string _s = MRM.GetString(id);
			// A missing or whitespace-only string falls back to the ID itself, and the "-NONE-"
			// marker in a file deliberately yields an empty string.
			if(_s == null || _s.Trim().Length == 0)
			{
				_s = id;
			}
			else if(_s == "-NONE-")
			{
				_s = "";
			}
			// Any occurrence of the full namespace prefix in the text is shortened to "$", both
			// for found strings and for the ID fallback.
			_s = _s.Replace("EvbeDex.Web.CustomPageBase_","$");
			return _s;
		}
		/// <summary>
		/// Gets a resource string when only the ID is known.
		/// </summary>
		/// <param name="id">Resource ID to look up.</param>
		/// <returns>String associated with the ID.</returns>
		public static string GetGlobalResourceString(string id)
		{
			string _s = MRM.GetString(id);
			if(_s == null || _s.Trim().Length == 0)
			{
				_s = "<font color=red>[" + id + "]</font>";
			}
			else if(_s == "-NONE-")
			{
				_s = "";
			}
			_s = _s.Replace("EvbeDex.Web.CustomPageBase_","$");
			return _s;
		}

		/// <summary>
		/// Gets a resource string when most of the ID is known.
		/// </summary>
		/// <param name="id">Resource ID to look up.</param>
		/// <param name="charsToStripOffId">prefix whose length is stripped off the front of the id</param>
		/// <returns>String associated with the ID.</returns>
		public static string GetGlobalResourceString(string id, string charsToStripOffId)
		{
			ResourceManager rm = ResourceManager.MRM;
			string _s = rm.GetString(id,charsToStripOffId);
			if(_s == null || _s.Trim().Length == 0)
			{
				_s = "<font color=red>[" + id + "]</font>";
			}
			else if(_s == "-NONE-")
			{
				_s = "";
			}
			_s = _s.Replace("EvbeDex.Web.CustomPageBase_","$");
			return _s;
		}

		protected ResourceManager(string langFolder)
		{
			LangFolder = langFolder;
			LoadTables();
			SetWatcher();
		}

		public string GetString(string id)
		{
			return(GetString(id, ""));
		}

		public string GetString(string id, string charsToStripOffId)
		{
			if (charsToStripOffId == null)
				charsToStripOffId = "";

			if (id == null)
			{
				throw (new ArgumentNullException("id"));
			}

			// id must be lower case, since the id's in the hashtables are converted to lower
			id = id.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			
			Hashtable hT = null;
			string retVal = null;

			// The reload has to happen before the reader lock below is taken, because LoadTables
			// takes the writer lock on the same lock.
			if (Reload) 
				LoadTables(); 

			string prefix = "";
			string suffix = "";
			
			LocalDataStoreSlot LDS;
			object _o;
			// A thread slot value of "test" wraps the text in a span whose title carries the ID,
			// and "showtags" prints the ID in brackets before the text. When a strip prefix is
			// given, its length is cut from the ID and "$" is put in front, so prefix "abc_" and
			// ID "abc_title" show as "$title".
			LDS = Thread.GetNamedDataSlot("resourcetest");
			_o = Thread.GetData(LDS);
			if(_o != null && _o.ToString() == "test")
			{
				if(charsToStripOffId.Length > 0)
					prefix = string.Format(System.Globalization.CultureInfo.CurrentCulture, "<span title=${0} class=trans>", id.Substring(charsToStripOffId.Length));
				else
					prefix = string.Format(System.Globalization.CultureInfo.CurrentCulture, "<span title={0} class=trans>", id);

				prefix = prefix.Replace("EvbeDex.Web.CustomPageBase_","$");
				suffix = "</span>";
			}
			else if(_o != null && _o.ToString() == "showtags")
			{
				if(charsToStripOffId.Length > 0)
					prefix = string.Format(System.Globalization.CultureInfo.CurrentCulture, "<span class=trans><font class=transtag>[${0}]</font> ", id.Substring(charsToStripOffId.Length));
				else
					prefix = string.Format(System.Globalization.CultureInfo.CurrentCulture, "<span class=trans><font class=transtag>[{0}]</font> ", id);
				
				prefix = prefix.Replace("EvbeDex.Web.CustomPageBase_","$");
				suffix = "</span>";
			}
			try  
			{
				// Take a reader lock and release it before exiting.  This allows
				// multiple threads to read at the same time			
				rwl.AcquireReaderLock(-1);
				hT = this.htThisLang() as Hashtable;
				if (hT != null)
				{
					retVal = hT[id] as string;
				}
				if (retVal!=null && retVal.Length>0)
				{
					return prefix + retVal + suffix;
				}
				// Only cultures with a region step down to the parent, so "fr-CA" also tries "fr",
				// while a plain "fr" goes straight to English.
				if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Length > 2)
				{
					 // see if we can find a parent locale that matches before resortering to default
					hT = this.htParentLang() as Hashtable;
					if (hT != null)
					{
						retVal = hT[id] as string;
					}
					if (retVal!=null && retVal.Length>0)
					{
						return prefix + retVal + suffix;
					}
				}

				hT = this.htDefaultLang() as Hashtable;
				if (hT != null)
				{
					retVal = hT[id] as string;
				}
				if (retVal!=null && retVal.Length>0)
				{
					return prefix + retVal + suffix;
				}
				else
				{
					// When nothing matches, the result holds only the tags, which is empty outside
					// the tag modes, and the static wrappers then substitute the ID.
					return prefix + suffix;
				}
			}
			finally
			{
				rwl.ReleaseReaderLock();
			}
		}

		private Hashtable htThisLang()
		{
			return HTLanguages[System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture)] as Hashtable;
		}

		private Hashtable htParentLang()
		{
			return HTLanguages[System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Split('-')[0].ToLower(System.Globalization.CultureInfo.InvariantCulture)] as Hashtable;
		}
		private Hashtable htDefaultLang()
		{
			return HTLanguages["en"] as Hashtable;
		}

		private void LoadTables()
		{
			try 
			{
				rwl.AcquireWriterLock(-1);

				System.IO.DirectoryInfo di;
				System.IO.FileInfo[] files;

				di = new System.IO.DirectoryInfo(LangFolder);
				files = di.GetFiles("*.xml");
				foreach (System.IO.FileInfo fr in files) 
				{
					// Each file name without its extension becomes the lowercased locale key, so
					// "fr-CA.xml" maps to "fr-ca".
					if(string.Compare(fr.Name, "languages.xml", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
						LoadTable(fr.Name.Substring(0,fr.Name.Length-fr.Extension.Length), fr.FullName);
				}
			} 
			catch 
			{}
			finally 
			{
				rwl.ReleaseWriterLock();
				Reload = false;
			}
		}

		private void LoadTable(string locale, string path)
		{
			try 
			{
				Hashtable hT;
				// An existing table is reused, so keys deleted from a file stay loaded after a
				// reload.
				Hashtable htemp = this.HTLanguages[locale.ToLower(System.Globalization.CultureInfo.InvariantCulture)] as Hashtable;
				if (htemp == null)
				{
					hT = new Hashtable(1024);
					HTLanguages[locale.ToLower(System.Globalization.CultureInfo.InvariantCulture)] = hT;
				} 
				else 
				{
					hT = htemp;
				}

				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				doc.Load(path);
				
				// Every non-comment child of root needs a "name" attribute, otherwise the
				// exception drops the whole locale.
				foreach(System.Xml.XmlNode node in doc.SelectSingleNode("root").ChildNodes)
				{
					if (node.NodeType != System.Xml.XmlNodeType.Comment)
					{
						string val = node.InnerText; 
						hT[node.Attributes["name"].Value.ToLower(System.Globalization.CultureInfo.InvariantCulture)] = val;
					}
				}
			}
			catch (Exception)
			{
				// A failed file removes its locale, so lookups for it fall back to the parent
				// language or English.
				HTLanguages.Remove(locale.ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		private void SetWatcher()
		{
			try 
			{
				fsw = new System.IO.FileSystemWatcher(LangFolder, "*.xml");
				fsw.Changed += new System.IO.FileSystemEventHandler(fsw_Event);
				// Only Changed events are handled, so a reload is triggered by writes to existing
				// .xml files.
				fsw.NotifyFilter = System.IO.NotifyFilters.LastWrite;
				fsw.IncludeSubdirectories = false;
				fsw.EnableRaisingEvents = true;
			}
			catch 
			{}
		}

		private void fsw_Event(object sender, System.IO.FileSystemEventArgs e) 
		{
			Reload = true;
			return;
		}

		/// <summary>
		/// Releases the file watcher, the shared instance and the loaded tables.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (fsw!=null)
				{
					fsw.Dispose();
					fsw = null;
				}
				// Disposing any instance also disposes the shared one.
				if (_mrm!=null)
				{
					ResourceManager mrm = _mrm;
					_mrm = null;
					mrm.Dispose();
				}
			}
			HTLanguages.Clear();
		}

		~ResourceManager()
		{
			Dispose(false);
		}
	}
    #endregion
}
