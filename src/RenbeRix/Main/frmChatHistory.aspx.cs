using System;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using ZallaLio.Config.ChatHistory;
using RenbeRix.HelperClasses;

namespace RenbeRix.Main
{
	/// <summary>
	/// The transcript of one conversation, as the chat history search results link it (user, user2
	/// and the conversation's date; opened in a popup).
	/// </summary>
	public class frmChatHistory : CustomPage
	{
		protected Literal litTranscript;

		protected override void OnInit(EventArgs e)
		{
			Load += Page_Load;
			base.OnInit(e);
		}

		private void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.ChatHistorySearch;
			DateTime date;
			if (!DateTime.TryParse(Request.QueryString["date"], CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
				&& !DateTime.TryParse(Request.QueryString["date"], out date))
				date = DateTime.UtcNow;
			ChatHistorySearchArgs args = new ChatHistorySearchArgs
			{
				StartDateUtc = date.Date,
				EndDateUtc = date.Date.AddDays(1).AddSeconds(-1),
				From = Request.QueryString["user"] ?? "",
				To = Request.QueryString["user2"] ?? "",
				Domain = Global.CurrentUser.Domain
			};
			string transcript = RemoteWrapper.GetChatHistoryTranscript(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, args);
			litTranscript.Text = "<pre>" + HttpUtility.HtmlEncode(transcript ?? "") + "</pre>";
		}
	}
}
