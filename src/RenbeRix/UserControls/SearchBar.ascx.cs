/*
 * Wraps a filter text box with Go and Clear buttons and turns their clicks into DoSearch or
 * ClearSearch events for the hosting page. Box text that equals the label's text counts as no
 * query, both when read through Text and when Go is clicked.
 */
using System;
using System.Web.UI;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

namespace RenbeRix.UserControls
{
	public partial class SearchBar : UserControl
	{
		public string Text 
		{ 
			get 
			{
				var text = TextBox.Text;
				// Compared untrimmed, unlike the Go handler, so surrounding spaces make the label
				// text count as a query here.
				if (text == Label.Text)
				{
					return "";
				}
				return text;
			}
		}

		public System.Web.UI.WebControls.TextBox TextBox 
		{
			get { return FilterBox; }
		}

		public System.Web.UI.WebControls.Label Label
		{
			get { return FilterBoxLabel; }
		}

		public event EventHandler<SearchBarDoSearchEventArgs> DoSearch;
		public event EventHandler ClearSearch;
		
		public void InvokeClearSearch(EventArgs e)
		{
			var handler = ClearSearch;
			if (handler != null) handler(this, e);
		}

		public void InvokeDoSearch(SearchBarDoSearchEventArgs e)
		{
			var handler = DoSearch;
			if (handler != null) handler(this, e);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Wired in OnInit so the handlers are attached before postback click events are
			// raised.
			btnGo.Click += BtnGoOnClick;
			btnClear.Click += BtnClearOnClick;
		}

		private void BtnClearOnClick(object sender, EventArgs eventArgs)
		{
			TextBox.Text = string.Empty;
			InvokeClearSearch(EventArgs.Empty);
		}

		private void BtnGoOnClick(object sender, EventArgs eventArgs)
		{
			var text = FilterBox.Text.Trim();
			if (text == Label.Text)
			{
				InvokeClearSearch(EventArgs.Empty);
				return;
			}
			InvokeDoSearch(new SearchBarDoSearchEventArgs(text));
		}



		protected void Page_Load(object sender, EventArgs e)
		{
			FilterBoxLabel.Text = GlobalStrings.FilterBarSearchString;
		}
	}
}
