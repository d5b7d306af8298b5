/*
 * Builds a RapidSpell web spell checker at page load, labels its buttons with localized strings
 * and adds it to the page form. The dictionary file and language parser come from the user's mail
 * settings, with the current UI culture used when none is set. Sessions without an admin also get
 * a SpellCheckUserDictionary, which keeps personal words in a HashSet and sends the whole set back
 * through RemoteWrapper after each change. Any failure while setting up dictionaries is swallowed,
 * and the American English defaults stay in place.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using Keyoti.RapidSpell;
using EvbeDex.Web;

namespace RenbeRix.Common.Controls.Keyoti
{
    public partial class Spellchecker : CustomMailPage
    {
        /// <summary>
        /// Yields "rtl" when the current UI culture reads right to left, and an empty string
        /// otherwise.
        /// </summary>
        public string RtlStr
        {
            get { return IsRightToLeft() ? "rtl" : ""; }
        }

         protected override void OnInit(EventArgs e)
        {
            JavascriptHandler.RegisterSetDefinition(Header.Controls, "jquery");
            base.OnInit(e);
        }
		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.Spellchecker;

			RapidSpellWeb spellChecker = new RapidSpellWeb
			{
				SSLFriendly = true,
				LicenseKey = "YOUR-RAPIDSPELL-LICENSE-KEY",
				Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage)
            };
            spellChecker.AddButton.Value = GlobalStrings.Add;
			spellChecker.ChangeAllButton.Value = GlobalStrings.ChangeAll;
			spellChecker.ChangeButton.Value = GlobalStrings.Change;
			spellChecker.FinishButton.Value = GlobalStrings.Finish;
			spellChecker.ChangeToLabel.Text = GlobalStrings.ChangeTo + ":";
			spellChecker.SuggestionsLabel.Text = GlobalStrings.Suggestions + ":";
			spellChecker.IgnoreAllButton.Value = GlobalStrings.IgnoreAll;
			spellChecker.IgnoreButton.Value = GlobalStrings.Ignore;
			spellChecker.UndoButton.Value = GlobalStrings.Undo;
            // These are the defaults, American English without compound-word checks; the
            // dictionary block below may override both.
            spellChecker.CheckerEngine.V2Parser = true;
            spellChecker.CheckerEngine.CheckCompoundWords = false;
			spellChecker.CheckerEngine.LanguageParser = LanguageType.AmericanEnglish;

			//Set user dictionary
			try
			{
				// Stays empty when there is no current user or the address is blank after
				// trimming.
				string emailaddress = "";
				var user = Global.CurrentUser;
				if (user != null && user.EmailAddress.HasValueTrimmed())
				{
					emailaddress = user.EmailAddress.Trim();
				}
				// The user dictionary is attached only when no admin is signed in; the email
				// address passed to its constructor is not stored.
				if (Global.CurrentAdmin == null)
				{
					spellChecker.UserDictionary = new SpellCheckUserDictionary(emailaddress);
				}

				//Set custom dictionary if it exists
				var settings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
				// An empty DictionaryLanguage falls back to the current UI culture name, such as
				// "de-DE".
				if (settings.DictionaryLanguage == "")
                {
                    settings.DictionaryLanguage = CultureInfo.CurrentUICulture.Name;
                }

                // Example: "pt-BR" gives dictLang "pt" and dictLoc "BR"; a bare "pt" gives "pt"
                // for both, so the first file tried is "pt-pt.dict".
                var sl = settings.DictionaryLanguage.Split('-');
                var dictLang = sl[0];
                var dictLoc = sl.Length > 1 ? sl[1] : sl[0];

                string dFile = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Dictionaries", dictLang + "-" + dictLoc + ".dict");

                // Lookup order under App_Data/Dictionaries is lang-loc.dict, then lang.dict, then
                // en.dict; if en.dict is also missing, the engine keeps its own dictionary path.
                if (!File.Exists(dFile))
                {
                    dFile = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Dictionaries", dictLang + ".dict");
                    if (!File.Exists(dFile))
                    {
                        dFile = Path.Combine(WebPath.PhysicalAppPath, "App_Data", "Dictionaries", "en.dict");
                    }
                }

                if (File.Exists(dFile))
				{
					spellChecker.CheckerEngine.DictFilePath = dFile;
				}

				// The parser depends only on the language part. Dutch and German also switch
				// compound-word checking on, "en" maps to English, and any unlisted language gets
				// American English.
				if (dictLang.EqualsInvariant("nl"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.Dutch;
                    spellChecker.CheckerEngine.CheckCompoundWords = true;
                }
                else if (dictLang.EqualsInvariant("de"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.German;
                    spellChecker.CheckerEngine.CheckCompoundWords = true;
                }
                else if (dictLang.EqualsInvariant("es"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.Spanish;
                }
                else if (dictLang.EqualsInvariant("en"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.English;
                }
                else if (dictLang.EqualsInvariant("it"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.Italian;
                }
                else if (dictLang.EqualsInvariant("pl"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.Polish;
                }
                else if (dictLang.EqualsInvariant("pt"))
                {
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.Portuguese;
                }
                else
                {
                    // Default to en-us
                    spellChecker.CheckerEngine.LanguageParser = LanguageType.AmericanEnglish;                    
                }
            }
            catch (Exception)
			{ }

			// Add the spellchecker control to the page
			frmSpellchecker.Controls.Add(spellChecker);
		}

		/// <summary>
		/// Any exception while reading the culture is treated as left to right.
		/// </summary>
		private bool IsRightToLeft()
		{
			try
			{
				return Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft;
			}
			catch
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Keeps the user's personal words in memory and saves every change by sending the full set for
	/// Global.CurrentUser through RemoteWrapper.SetUserDictionary. ReadAll reloads from the remote
	/// store first, so reads show the remote copy.
	/// </summary>
	public class SpellCheckUserDictionary : UserDictionary
	{
		private System.Collections.Generic.HashSet<string> _items = new System.Collections.Generic.HashSet<string>();

		public SpellCheckUserDictionary(string emailaddress)
		{ }

		/// <summary>
		/// Always returns true; adding a word that is already present leaves the set unchanged but
		/// still commits.
		/// </summary>
		public override bool AddWord(string word)
		{
			_items.Add(word);
			CommitChanges();
			return true;
		}

		public override bool IsValid()
		{
			return true;
		}

		/// <summary>
		/// Returns the count after the reload, which equals the number of entries appended to list.
		/// </summary>
		public override int ReadAll(ArrayList list)
		{
			ReloadDictionary();
			list.AddRange(_items.ToArray());
			return _items.Count;
		}

		/// <summary>
		/// Replaces the set with the remote list, so duplicate entries collapse into one.
		/// </summary>
		public override bool ReloadDictionary()
		{
			_items.Clear();
			_items = new System.Collections.Generic.HashSet<string>(RemoteWrapper.GetUserDictionary(Global.CurrentUser));
			return true;
		}

		public override bool RemoveWord(string word)
		{
			_items.Remove(word);
			CommitChanges();
			return true;
		}

		/// <summary>
		/// Replaces the contents with newList's entries, which must all be strings for Cast to
		/// succeed, then commits.
		/// </summary>
		public override void SaveList(ArrayList newList)
		{
			_items.Clear();
			_items.UnionWith(newList.Cast<string>());
			CommitChanges();
		}

		private void CommitChanges()
		{
			RemoteWrapper.SetUserDictionary(Global.CurrentUser, _items.ToList());
		}
	}
}
