using System;
using System.Text;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using MenuItem = EvbeDex.Web.WebControls.MenuItem;

namespace RenbeRix
{
	/// <summary>
	/// The main page: the top sections of the user's type (Navigation.xml, AdminNavigation.xml),
	/// the current section's panel, the content frame with the section's page, and the "New" menu.
	/// ?section=NAME opens a section, ?page=URL a page of it in the frame.
	/// </summary>
	public class Default : CustomPage
	{
		protected Literal litSections;
		protected Literal litUser;
		protected EvbeDex.Web.WebControls.MenuItem menuGlobalNew;
		protected PlaceHolder PanelHolder;
		protected HtmlGenericControl MainFrame;
		protected Literal litScript;

		protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			string userType = NavigationSection.GetUserType();
			string name = Request.QueryString["section"] ?? Session[SectionSessionName] as string ?? CookieParser.GetCookieHashValue(Request, "TopBarSection");
			NavigationSection section;
			if (name == null || !NavigationSection.Navigation.TryGetValue(name.ToLowerInvariant(), out section) || !section.Type.EqualsInvariant(userType) || !section.FireCheckRequirements())
				section = NavigationSection.GetDefaultSection();

			NavigationSection.SetCurrentSection(Session, section.SectionName, SectionSessionName);
			Response.Cookies.Set(CookieParser.ModifyValueInCookie(Request, "STHashCookie", "TopBarSection", section.SectionName));

			StringBuilder sections = new StringBuilder();
			foreach (NavigationSection s in NavigationSection.Navigation.Values)
			{
				if (s.Type.EqualsInvariant(userType) && s.FireCheckRequirements())
					sections.AppendFormat("<li{0}><a href=\"{1}Default.aspx?section={2}\">{3}</a> <span id=\"SectionCount_{4}\"></span></li>",
						s == section ? " class=\"selected\"" : "", VR, HttpUtility.UrlEncode(s.SectionName), GlobalString(s.LanguageEntry), HttpUtility.HtmlAttributeEncode(s.SectionName));
			}
			litSections.Text = sections.ToString();
			litUser.Text = HttpUtility.HtmlEncode(Global.CurrentUser.EmailAddress ?? Global.CurrentUser.UserName);

			// A page of this site only (a path under the application).
			string page = Request.QueryString["page"];
			if (page == null || !page.StartsWith(VR) || page.StartsWith("//") || page.StartsWith("/\\"))
				page = VR + section.PageURL;
			MainFrame.Attributes["src"] = page;

			if (!section.NoLeftTree && section.UserControl.HasValue())
			{
				SmarterPanelItem panel = (SmarterPanelItem)LoadControl(section.UserControl);
				panel.PanelText = GlobalString(section.LanguageEntry);
				panel.PageURL = page;
				panel.PanelLoadedJson = Request.Form["PanelLoadedJson"] ?? "{}";
				PanelHolder.Controls.Add(panel);
			}

			foreach (NavigationLinks.NavigationLink link in NavigationLinks.Links)
			{
				if (!link.Type.EqualsInvariant(userType) || link.IsSplitter || !NavigationLinks.FireCheckRequirements(link))
					continue;
				string url = HttpUtility.JavaScriptStringEncode(VR + link.Url);
				string[] size = link.Dimensions.Split(',');
				MenuItem item = new MenuItem { Text = GlobalString(link.LanguageEntry), Value = link.AutoGenerateKey };
				item.ClientSideCommand = link.IsModal ? string.Format("OpenNewMessage('{0}', {1}, {2}); return false;", url, size[0].Trim(), size[size.Length - 1].Trim()) : "UpdateFrame('" + url + "'); return false;";
				if (Array.IndexOf(link.DefaultFor, section.SectionName) >= 0)
					item.CssClass = "default";
				menuGlobalNew.Items.Add(item);
				ZallaLioPanelItem.FillAutoKey(item, link.AutoGenerateKey);
			}

			litScript.Text = string.Format("var VR = '{0}'; var currentSection = '{1}';", HttpUtility.JavaScriptStringEncode(VR), HttpUtility.JavaScriptStringEncode(section.SectionName));
		}
	}
}
