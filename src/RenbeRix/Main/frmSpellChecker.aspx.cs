/*
 * Configures a RapidSpell web spell-check control on every page load. It labels the control's
 * buttons and captions from global resource strings and plugs in a checker engine whose
 * do-not-suggest list is widened to case variants. Title supplies the localized page title. OnInit
 * attaches Page_Load to the Load event before the base initialization runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using EvbeDex.Web.Controls;

using System.Collections;
using EvbeDex.Common;
using Com.Keyoti.RapidSpell;
using Com.Keyoti;

namespace RenbeRix.Main
{
	/// <summary>
	/// frmSpellChecker.aspx.cs
	///
	/// Main Spell Checker scripts.
	/// </summary>
	public class frmSpellChecker : System.Web.UI.Page
	{
        protected RapidSpellWeb rapidSpellWeb;
		private void Page_Load(object sender, System.EventArgs e)
		{
            rapidSpellWeb.LicenseKey = "YOUR_RAPIDSPELL_LICENSE_KEY";
            ((HtmlInputControl)rapidSpellWeb.ChangeAllButton).Value = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_ChangeAll");
            ((HtmlInputControl)rapidSpellWeb.ChangeButton).Value = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_Change");
            ((Label)rapidSpellWeb.ChangeToLabel).Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_ChangeTo");
            ((HtmlInputControl)rapidSpellWeb.FinishButton).Value = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_Finish");
            ((HtmlInputControl)rapidSpellWeb.IgnoreButton).Value = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_Ignore");
            ((HtmlInputControl)rapidSpellWeb.IgnoreAllButton).Value = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_IgnoreAll");
            ((Label)rapidSpellWeb.SuggestionsLabel).Text = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_Suggestions");
            // A fresh engine is built on each load, so the do-not-suggest expansion in its
            // constructor runs once per request.
            rapidSpellWeb.CheckerEngine = new MyChecker();
        }

        public string Title
        {
            get { return EvbeDex.Common.ResourceManager.GetGlobalResourceString("Main.frmSpellChecker_TITLE"); }
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        public class MyChecker : RapidSpellChecker
        {
            public MyChecker()
            {
                // Replaces the inherited dontSuggest array with three casings of each entry, sized
                // for up to three per entry; for example "teh" yields "teh", "TEH" and "Teh".
                ArrayList lst = new ArrayList(dontSuggest.Length * 3);

                foreach (string item in dontSuggest)
                {
                    lst.Add(item.ToLower(System.Globalization.CultureInfo.InvariantCulture));
                    lst.Add(item.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
                    // A one-letter entry skips the capitalized form because it would repeat the
                    // upper-case one; "x" yields only "x" and "X".
                    if (item.Length > 1)
                        lst.Add(item.Substring(0, 1).ToUpper(System.Globalization.CultureInfo.InvariantCulture) + item.Substring(1).ToLower(System.Globalization.CultureInfo.InvariantCulture));
                }
                dontSuggest = (string[])lst.ToArray(typeof(string));
            }
        }
	}
}
