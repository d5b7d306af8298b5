using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using EvbeDex.HyperControls;
using Xunit;

namespace ZallaLio.Tests.Web
{
	public class SettingsAndGridTests
	{
		private class SettingsPage : Page
		{
			public TextSetting Name;
			public DropDownSetting Kind;

			protected override void OnInit(EventArgs e)
			{
				HtmlForm form = new HtmlForm { ID = "form1" };
				Controls.Add(form);
				SettingsContainer container = new SettingsContainer { ID = "settings" };
				form.Controls.Add(container);
				Name = new TextSetting { ID = "Name", LabelText = "Name", RequiresValue = true };
				Kind = new DropDownSetting { ID = "Kind", LabelText = "Kind" };
				Kind.Items.Add("user");
				Kind.Items.Add("admin");
				container.Rows.Add(Name);
				container.Rows.Add(Kind);
				base.OnInit(e);
			}
		}

		// A setting row shows its label and its input; the values posted back are the setting's.
		[Fact]
		public void SettingsPostBackTheirValues()
		{
			string html = PageRunner.Run(new SettingsPage());
			Assert.Contains("<td id=\"Name_Label\" class=\"Indent Fixed\">Name</td>", html);
			Assert.Contains("name=\"Name_SettingText\"", html);
			Assert.Contains("<select name=\"Kind_SettingDropDown\"", html);

			NameValueCollection form = PageRunner.HiddenFields(html);
			form["Name_SettingText"] = "Alice";
			form["Kind_SettingDropDown"] = "admin";
			SettingsPage page = new SettingsPage();
			html = PageRunner.Run(page, form);

			Assert.Equal("Alice", page.Name.Text);
			Assert.Equal("admin", page.Kind.SelectedValue);
			Assert.Contains("value=\"Alice\"", html);
			Assert.Contains("<option selected=\"selected\" value=\"admin\">admin</option>", html);
		}

		// A required text setting posted blank fails the page's validation, with a reason.
		[Fact]
		public void RequiredTextSettingFailsWhenBlank()
		{
			NameValueCollection form = PageRunner.HiddenFields(PageRunner.Run(new SettingsPage()));
			form["Name_SettingText"] = " ";
			SettingsPage page = new SettingsPage();
			PageRunner.Run(page, form);

			string reason;
			Assert.False(page.Name.Validate("", out reason));
			Assert.NotEmpty(reason);
			page.Name.Text = "Alice";
			Assert.True(page.Name.Validate("", out reason));
		}

		private class Row
		{
			public string ID { get; set; }
			public string Title { get; set; }
		}

		private class GridPage : Page
		{
			public HyperGrid Grid;
			public string SortedBy;

			protected override void OnInit(EventArgs e)
			{
				HtmlForm form = new HtmlForm { ID = "form1" };
				Controls.Add(form);
				Grid = new HyperGrid { ID = "grid" };
				form.Controls.Add(Grid);
				Grid.Columns = new List<HGDataColumn>
				{
					new HGCheckBoxColumn("ID"),
					new HGUrlColumn("ID", "edit.aspx?id={0}"),
					new HGDataColumn("Title", "Title") { HtmlEncode = true, AutoSort = "Title" },
				};
				Grid.SortChanged += (sender, args) => SortedBy = args.SortString;
				Grid.QuickBind(new List<Row> { new Row { ID = "1", Title = "First" }, new Row { ID = "2", Title = "<b>Second</b>" } });
				base.OnInit(e);
			}
		}

		// Bound rows render one table row each, with their address and encoded cells; the
		// check boxes ticked in the form come back as CheckedRows.
		[Fact]
		public void GridRendersRowsAndPostsCheckedRows()
		{
			string html = PageRunner.Run(new GridPage());
			Assert.Contains(">Title</a></th>", html);
			Assert.Contains("data-url=\"edit.aspx?id=1\"", html);
			Assert.Contains("<td>First</td>", html);
			Assert.Contains("<td>&lt;b&gt;Second&lt;/b&gt;</td>", html);
			Assert.Contains("name=\"grid$cb\" value=\"2\"", html);

			NameValueCollection form = PageRunner.HiddenFields(html);
			form.Add("grid$cb", "2");
			GridPage page = new GridPage();
			html = PageRunner.Run(page, form);

			Assert.Equal(new[] { "2" }, page.Grid.CheckedRows);
			Assert.Contains("value=\"2\" checked=\"checked\"", html);
		}

		// A sortable header posts back the sort that follows the current one: ascending first,
		// then descending, and the grid raises SortChanged with it.
		[Fact]
		public void SortHeaderTogglesTheSort()
		{
			string html = PageRunner.Run(new GridPage());
			Assert.Contains("__doPostBack(&#39;grid&#39;,&#39;sort:Title&#39;)", html);

			NameValueCollection form = PageRunner.HiddenFields(html);
			form["__EVENTTARGET"] = "grid";
			form["__EVENTARGUMENT"] = "sort:Title";
			GridPage page = new GridPage();
			html = PageRunner.Run(page, form);

			Assert.Equal("Title", page.SortedBy);
			Assert.Contains("__doPostBack(&#39;grid&#39;,&#39;sort:Title desc&#39;)", html);
		}
	}
}
