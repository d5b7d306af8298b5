using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvbeDex.HyperControls;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The web interface's shell: the masters' placeholders and the controls that span them.
	public class ShellTests
	{
		// A master puts a page's tabs (TPH) and its views (MPH) in different naming containers:
		// the strip still switches the views, and the second one starts hidden.
		private class TabsPage : Page
		{
			protected override void OnInit(EventArgs e)
			{
				ContentPlaceHolder tabs = new ContentPlaceHolder { ID = "TPH" }, main = new ContentPlaceHolder { ID = "MPH" };
				HyperTabStrip strip = new HyperTabStrip { ID = "tabs", MultiPageID = "pages" };
				strip.Controls.Add(new HyperTabItem { ID = "tab1" });
				strip.Controls.Add(new HyperTabItem { ID = "tab2" });
				HyperMultiPage pages = new HyperMultiPage { ID = "pages" };
				pages.Controls.Add(new HyperPageView { ID = "view1" });
				pages.Controls.Add(new HyperPageView { ID = "view2" });
				tabs.Controls.Add(strip);
				main.Controls.Add(pages);
				Controls.Add(tabs);
				Controls.Add(main);
				base.OnInit(e);
			}
		}

		[Fact]
		public void TabStripShowsTheViewsOfAnotherPlaceholder()
		{
			string html = HttpUtility.HtmlDecode(PageRunner.Run(new TabsPage()));
			Assert.Contains("['MPH_view1','MPH_view2'].forEach", html);
			Assert.Matches("id=\"MPH_view2\"[^>]*display:none", html);
		}
	}
}
