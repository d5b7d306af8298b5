using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI.HtmlControls;
using EvbeDex.HyperControls;
using EvbeDex.Web;
using Xunit;

namespace ZallaLio.Tests.Web
{
	public class TextAreaPostBackTests
	{
		// A page of the site (its page base) with a multi-line setting, as a list's description
		// or a subscriber's addresses are edited.
		private class TextAreaPage : CustomPageBase
		{
			public MultiLineTextSetting Description;

			protected override void OnInit(EventArgs e)
			{
				HtmlForm form = new HtmlForm { ID = "form1" };
				Controls.Add(form);
				SettingsContainer container = new SettingsContainer { ID = "settings" };
				form.Controls.Add(container);
				Description = new MultiLineTextSetting { ID = "Description" };
				container.Rows.Add(Description);
				base.OnInit(e);
			}
		}

		// The text area's value as a browser takes it: entities decoded, one line break right
		// after the start tag dropped.
		private static string BrowserValue(string html)
		{
			string text = HttpUtility.HtmlDecode(Regex.Match(html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value);
			return text.StartsWith("\r\n") ? text.Substring(2) : text.StartsWith("\n") ? text.Substring(1) : text;
		}

		// A text area posts back exactly the text it was given, save after save: no tabs of the
		// writer's indentation come before it (a subscriber typed in stays "bob@example.test").
		[Fact]
		public void TextAreaPostsBackItsTextUnchanged()
		{
			foreach (string typed in new[] { "bob@example.test", "A list.\r\nSecond line", "\r\nafter a blank line" })
			{
				string html = PageRunner.Run(new TextAreaPage());
				for (int save = 0; save < 2; save++)
				{
					NameValueCollection form = PageRunner.HiddenFields(html);
					form["Description_SettingText"] = save == 0 ? typed : BrowserValue(html);
					TextAreaPage page = new TextAreaPage();
					html = PageRunner.Run(page, form);
					Assert.Equal(typed, page.Description.Text);
				}
				Assert.Equal(typed, BrowserValue(html));
			}
		}
	}
}
