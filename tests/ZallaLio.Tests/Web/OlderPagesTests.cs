using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenbeRix.UserControls;
using Xunit;

namespace ZallaLio.Tests.Web
{
	// The older pages' confirmation box: what a page puts in it on one request is there when the
	// user answers Yes on the next (the pages read the item back to act on it).
	public class OlderPagesTests
	{
		private class ConfirmPage : Page
		{
			public YesNoDialog Dialog;
			public string Confirmed;

			protected override void OnInit(EventArgs e)
			{
				HtmlForm form = new HtmlForm { ID = "form1" };
				Controls.Add(form);
				Dialog = new YesNoDialog { ID = "ucYesNoDialog" };
				form.Controls.Add(Dialog);
				base.OnInit(e);
				Dialog.OnYesClick += delegate { Confirmed = Dialog.Items[0].Value; };
			}
		}

		[Fact]
		public void ConfirmationKeepsItsItemsUntilYes()
		{
			ConfirmPage first = new ConfirmPage();
			first.Load += delegate
			{
				first.Dialog.TitleBarText = "Delete Alias";
				first.Dialog.Items.Add(new ListItem("Alias Name:", "sales"));
			};
			string html = PageRunner.Run(first);
			Assert.Contains("Delete Alias", html);
			Assert.Contains("<b>sales</b>", html);

			NameValueCollection form = PageRunner.HiddenFields(html);
			form["__EVENTTARGET"] = first.Dialog.btnYes.UniqueID;
			form["__EVENTARGUMENT"] = "";
			ConfirmPage second = new ConfirmPage();
			PageRunner.Run(second, form);
			Assert.Equal("sales", second.Confirmed);
		}
	}
}
