/*
 * Configures Telerik date, time, calendar and editor controls so they share one look and
 * behaviour. Each Setup registers the common "Telerik" CSS and turns off embedded skins so the
 * "EvbeDex" skin applies. Pickers get a copy of the current culture that uses a Gregorian
 * calendar. Time views list 07:00 to 19:00 in 15-minute steps, four per row. Popup buttons call
 * client-side CalendarPopup with the control's client id and "cal" or "time". The editor overload
 * also picks a spell-check dictionary from the user's settings, and switches to textarea mode for
 * mobile browsers.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web;
using Telerik.Web.UI;
using Telerik.Web.UI.Calendar;

using EvbeDex.Web;
using EvbeDex.Web.HttpHandlers;
using RenbeRix.HelperClasses.Users;


namespace RenbeRix.HelperClasses.Skinning
{
  public class STRadHelper
  {
    #region " Methods "

    public static void Setup(RadDateTimePicker dtpick, Page thePage)
    {
      CommonCssHandler.RegisterCommonCssFile(thePage, "Telerik");

      GregorianCalendar oCal = new GregorianCalendar();
      // Building a new CultureInfo from the current name gives a writable instance. Its calendar
      // can then be replaced without touching the thread's shared culture.
      CultureInfo oCult = new CultureInfo(CultureInfo.CurrentCulture.Name);

      oCult.DateTimeFormat.Calendar = oCal;

      dtpick.Culture = oCult;

      dtpick.EnableShadows = false;
      dtpick.Calendar.EnableShadows = false;

      dtpick.TimePopupButton.CssClass = "boxicon time";
      dtpick.DatePopupButton.CssClass = "boxicon date";

      DateInput dateInput = dtpick.DateInput;
      RadTimeView radTime = dtpick.TimeView;

      RadCalendar radCalendar = dtpick.Calendar;

      SetupCalendar(radCalendar, thePage);

      radCalendar.ShowRowHeaders = false;

      // Time choices run from 7:00 to 19:00 every 15 minutes, laid out in four columns.
      radTime.StartTime = new TimeSpan(7, 0, 0);
      radTime.EndTime = new TimeSpan(19, 0, 0);
      radTime.Interval = new TimeSpan(0, 15, 0);
      radTime.Columns = 4;

			radTime.Width = new Unit("250px");

      // Embedded skins and base styles are off so only the registered "Telerik" common CSS and the
      // "EvbeDex" skin style the control.
      dtpick.EnableEmbeddedBaseStylesheet = false;
      dtpick.EnableEmbeddedSkins = false;
    	dtpick.Skin = "EvbeDex";

      dtpick.CssClass = "DateTimePickerOverride";
      // The onclick handler returns whatever CalendarPopup returns. It passes the client-side
      // control found through ClientID and which popup to open.
      dtpick.DatePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup($find('{0}'),'{1}');", dtpick.ClientID, "cal"));
      dtpick.TimePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup($find('{0}'),'{1}');", dtpick.ClientID, "time"));
    }

    /// <summary>
    /// True for mobile browsers, as judged by BrowserHelper. Setup for RadEditor uses this to
    /// switch the editor to plain textarea mode.
    /// </summary>
    public static bool EditorDownlevel(HttpBrowserCapabilities browserCapabilities)
    {
    	return BrowserHelper.IsMobileBrowser();
    }

    public static void Setup(RadTimePicker dtpick, Page thePage)
    {
      dtpick.EnableShadows = false;

      CommonCssHandler.RegisterCommonCssFile(thePage, "Telerik");

      GregorianCalendar oCal = new GregorianCalendar();
      CultureInfo oCult = new CultureInfo(CultureInfo.CurrentCulture.Name);

      oCult.DateTimeFormat.Calendar = oCal;

      dtpick.Culture = oCult;

      dtpick.TimePopupButton.CssClass = "boxicon time";

      DateInput dateInput = dtpick.DateInput;

      dtpick.EnableEmbeddedBaseStylesheet = false;
      dtpick.EnableEmbeddedSkins = false;
      dtpick.Skin = "EvbeDex";

      dtpick.CssClass = "TimePickerOverride";

      RadTimeView radTime = dtpick.TimeView;
      radTime.StartTime = new TimeSpan(7, 0, 0);
      radTime.EndTime = new TimeSpan(19, 0, 0);
      radTime.Interval = new TimeSpan(0, 15, 0);
      radTime.Columns = 4;
      
			radTime.Width = new Unit("250px");
			
			dtpick.TimePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup($find('{0}'),'{1}');", dtpick.ClientID, "time"));
    }

    public static void Setup(RadDatePicker dtpick, Page thePage)
    {
      dtpick.EnableShadows = false;
      dtpick.Calendar.EnableShadows = false;

      CommonCssHandler.RegisterCommonCssFile(thePage, "Telerik");

      GregorianCalendar oCal = new GregorianCalendar();
      CultureInfo oCult = new CultureInfo(CultureInfo.CurrentCulture.Name);

      oCult.DateTimeFormat.Calendar = oCal;

      dtpick.Culture = oCult;

      dtpick.DatePopupButton.CssClass = "boxicon date";

      dtpick.Calendar.ShowRowHeaders = false;

      SetupCalendar(dtpick.Calendar, thePage);

      DateInput dateInput = dtpick.DateInput;

      dtpick.EnableEmbeddedBaseStylesheet = false;
      dtpick.EnableEmbeddedSkins = false;
      dtpick.Skin = "EvbeDex";

      dtpick.CssClass = "DatePickerOverride";
      dtpick.DatePopupButton.Attributes.Add("onclick", string.Format("return CalendarPopup($find('{0}'),'{1}');", dtpick.ClientID, "cal"));
    }

    /// <summary>
    /// Image URLs follow the page theme. For theme "Default", the row header image is
    /// VirtualSkinPath + "Default/Controls/Calendar/Img/right.gif". Empty navigation texts leave
    /// arrows to the images and CSS.
    /// </summary>
    public static void SetupCalendar(RadCalendar calendar, Page thePage)
    {
      calendar.EnableShadows = false;

      const string locString = "/Controls/Calendar/Img/";

      string imgLoc = WebPath.VirtualSkinPath + thePage.Theme + locString;
      
      CommonCssHandler.RegisterCommonCssFile(thePage, "Telerik");

      calendar.Skin = "EvbeDex";
      calendar.EnableEmbeddedSkins = false;

      calendar.RowHeaderImage = imgLoc + "right.gif";

      calendar.ViewSelectorImage = imgLoc + "right2.gif";

      calendar.FastNavigationNextText = "";
      calendar.FastNavigationPrevText = "";

      calendar.NavigationNextText = "";
      calendar.NavigationPrevText = "";
    }

		public static void Setup(RadEditor editor, CustomPage thePage, HttpBrowserCapabilities httpBrowserCapabilities)
		{
			CommonCssHandler.RegisterCommonCssFile(thePage, "Telerik");

			// IE 6 or older gets the IE6-specific editor stylesheet; every other browser gets the
			// standard one.
			if (httpBrowserCapabilities.Browser.EqualsInvariant("IE") && httpBrowserCapabilities.MajorVersion <= 6)
				CommonCssHandler.RegisterCommonCssFile(thePage, "PrometheusEditorIE6");
			else
				CommonCssHandler.RegisterCommonCssFile(thePage, "PrometheusEditor");

			// Any exception during spell-check setup is logged, and the remaining editor settings
			// are still applied.
			try
			{
				// Set Spell check settings
				editor.SpellCheckSettings.CustomDictionarySuffix = "-" + Global.CurrentUser.EmailAddress;

				ZallaLio.RemoteInterface.DataClasses.UserMailSettingsData muser = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

				// An empty language is filled in on the fetched settings object with the current
				// UI culture name, such as "de-DE".
				if (muser.dictionaryLanguage == "")
					muser.dictionaryLanguage = System.Globalization.CultureInfo.CurrentUICulture.Name;

				// Looks for App_Data\Dictionaries\<language>.tdf. If it is missing, the editor
				// falls back to en-US; for example, "fr-FR" without fr-FR.tdf becomes en-US and
				// then uses EditDistanceProvider.
				FileInfo dictFile = new FileInfo(WebPath.PhysicalAppPath + @"App_Data\Dictionaries\" + muser.dictionaryLanguage + ".tdf");

				if (dictFile.Exists)
					editor.SpellCheckSettings.DictionaryLanguage = muser.dictionaryLanguage;
				else
					editor.SpellCheckSettings.DictionaryLanguage = "en-US";
				editor.SpellCheckSettings.DictionaryPath = "~/App_Data/Dictionaries/";

				// en-US uses the edit-distance provider; every other language uses the phonetic
				// provider.
				if (editor.SpellCheckSettings.DictionaryLanguage == "en-US")
					editor.SpellCheckSettings.SpellCheckProvider = SpellCheckProvider.EditDistanceProvider;
				else
					editor.SpellCheckSettings.SpellCheckProvider = SpellCheckProvider.PhoneticProvider;
			}
			catch (Exception ex)
			{
				Utility.LogError(ex, "Unable to set spell check dictionary");
			}

			editor.EnableResize = false;
			editor.ToolsFile = "~/App_Data/Editor_ToolsFile.xml";

			// A new GUID in the query string makes the stylesheet URL different on each setup, so
			// browsers fetch it fresh.
			editor.CssFiles.Add(new EditorCssFile("~/EditorStyleSheetHandler.ashx?g=" + System.Guid.NewGuid()));

			string theSkin = "EvbeDex";
			editor.Skin = theSkin;

			editor.EnableEmbeddedSkins = false;
			editor.EnableEmbeddedBaseStylesheet = false;


			// Semicolon-separated names are combined into one CSS link and one script link.
			editor.DialogsCssFile = CommonCssHandler.GetCommonCssLink("EditorDialogs;Telerik");
			editor.DialogsScriptFile = CommonJSHandler.GetCommonJSLink(thePage, "Specific/_jquery;Specific/jQueryPlugins");
			// The content area stylesheet always comes from the Default theme, whatever the page
			// theme is.
			editor.ContentAreaCssFile = WebPath.VirtualAppPath + @"App_Themes/Default/Controls/Editor/EditorContentArea.css";
			editor.EnableTextareaMode = EditorDownlevel(httpBrowserCapabilities);
		}

    #endregion
  }
}
