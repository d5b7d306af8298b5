/*
 * Shows a popup month calendar whose day links write the picked date into a field of the opener
 * window. The "date" query value selects the month and "formloc" names the field. Page_Load emits
 * close_calendar with that field path, and CreateCalendar fills the grid and builds previous and
 * next links that reload this page with a shifted date and the same formloc.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EvbeDex.Web;
using System.Resources;
using System.Text;
using RenbeRix.HelperClasses;

namespace RenbeRix.Skins._controls
{
	public class PopupCalendar : CustomPage
	{
		protected System.Web.UI.WebControls.Table Table3;
		protected System.Web.UI.WebControls.Table Table2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.Label lblPrevMonth;
        protected System.Web.UI.WebControls.Label lblNextMonth;
		DateTime workingDate;

		public PopupCalendar()
		{
			AllowEveryone = true;
			SkinPart = "Plain";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The script splits formloc on runs of dots and brackets and steps through the
			// opener's document, so "form1.txtDate" reaches document["form1"]["txtDate"]; empty
			// parts are skipped.
			this.RegisterClientScriptBlock("calscript", "<SCRIPT language=\"javascript\">\r\n" +
				"function close_calendar(caldate)\r\n" +
				"{\r\n" +
				"	var target = self.opener.document;\r\n" +
				"	var parts = '" + JsStringContent(Request.QueryString["formloc"]) + "'.split(/[.\\[\\]]+/);\r\n" +
				"	for (var i = 0; i < parts.length; i++)\r\n" +
				"		if (parts[i] != '') target = target[parts[i]];\r\n" +
				"	target.value = caldate;\r\n" +
				"	window.close();\r\n" +
				"}\r\n" +
				"</SCRIPT>");
			Title = EvbeDex.Common.ResourceManager.GetGlobalResourceString("Skins._controls.PopupCalendar_TITLE");
			CreateCalendar();
		}

		private static string JsStringContent(string value)
		{
			if (value == null)
				return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in value)
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '.' || c == '_')
					sb.Append(c);
				else
					sb.Append("\\u").Append(((int)c).ToString("x4"));
			}
			return sb.ToString();
		}

		private void CreateCalendar()
		{
			DateTime d;
			int DaysThisMonth, BlankDays, TotalDays, WkDay, x, y;
			string URL, Script, rawdate;

			try
			{
				// Dots become the culture's date separator because the month links below send
				// dates with '.' in place of '/'; a missing or unparsable date lands in the catch
				// and shows today's month.
				rawdate = Request.QueryString["date"].ToLower().Replace(".", Thread.CurrentThread.CurrentCulture.DateTimeFormat.DateSeparator);	//hack for problem with diff culture/date schemes using international date format
				workingDate = DateTime.Parse(rawdate);
			}
			catch
			{
				workingDate = DateTime.Now;
			}
			if (workingDate == DateTime.MinValue || workingDate == DateTime.MaxValue) {workingDate = DateTime.Now;};
			DateTime NextMonthDate = workingDate.AddMonths(1);
			DateTime PreviousMonthDate = workingDate.AddMonths(-1);
			// One past the month's length, this is the stop value for TotalDays: a 30-day month
			// stops once TotalDays reaches 31.
			DaysThisMonth = DateTime.DaysInMonth(workingDate.Year, workingDate.Month) + 1;
			d = new DateTime(workingDate.Year, workingDate.Month, 1);
			// DayOfWeek counts Sunday as 0, so this is the number of blank cells before day 1 in a
			// Sunday-first week; a month starting on Wednesday leaves cells 0 to 2 empty.
			WkDay = (int)d.DayOfWeek;
			if (WkDay == 7)
			{
				BlankDays = 0;
			}
			else
			{
				BlankDays = WkDay;
			}
			Label1.Text = workingDate.ToString("MMMM, yyyy");

			for (y=0; y < 7; y++)
			{
                Table2.Rows[0].Cells[y].Text = Thread.CurrentThread.CurrentCulture.DateTimeFormat.AbbreviatedDayNames[y];
			}
			
			TotalDays = 1;
			// Week rows are 1 to 6 of Table2, with row 0 holding the day names; six are enough
			// even for a 31-day month starting on Saturday (1, then 7, 7, 7, 7, 2).
			for (y=0; y <= 5; y++)
			{
				if (y == 0)
				{
					for (x = BlankDays; x <= 6; x++)
					{   
						if (TotalDays == DaysThisMonth)
						{
							break;
						}
						d = new DateTime(workingDate.Year, workingDate.Month, TotalDays);
                        Script = "<A  class=\"calday\" HREF=\"javascript:close_calendar('" + d.ToShortDateString() + "')\">&nbsp;" + TotalDays + "&nbsp;</A>";
						Table2.Rows[y + 1].Cells[x].Text = Script;
						TotalDays++;
					}
				}
				else
				{
					for (x = 0; x <= 6; x++)
					{
						if (TotalDays != DaysThisMonth)
						{
							d = new DateTime(workingDate.Year, workingDate.Month, TotalDays);
							Script = "<A class=\"calday\" HREF=\"javascript:close_calendar('" + d.ToShortDateString() + "')\">&nbsp;" + TotalDays + "&nbsp;</A>";
							Table2.Rows[y + 1].Cells[x].Text = Script;
							TotalDays++;
						}
					}
				}
			}

            // '/' becomes '.' so the date fits the query string; the parse at the top turns it
            // back.
            Script = NextMonthDate.ToShortDateString();
            Script = Script.Replace("/", ".");
            // RawUrl is cut at '?' so the link keeps only the path, then gets the new date and the
            // re-encoded formloc.
            int position = Request.RawUrl.IndexOf("?");
            if (position > 0)
                URL = Request.RawUrl.Remove(position, Request.RawUrl.ToString().Length - position);
            else
				URL = Request.RawUrl;
            lblNextMonth.Text = "<a class='caltopbutton' href=\"" + HttpUtility.HtmlEncode(URL) + "?date=" + Script + "&formloc=" + HttpUtility.UrlEncode(Request.QueryString["formloc"]) + 
					"\">" + GlobalString(GLOBAL_Next) + " <img align=absmiddle border=0 alt='" + GlobalString(GLOBAL_Next) + "' src='" + Global.SelectedSkinVPath + "Images/Icons/ArrowRight.gif'></a>";

            Script = PreviousMonthDate.ToShortDateString();
            Script = Script.Replace("/", ".");
            position = Request.RawUrl.IndexOf("?");
            if (position > 0)
                URL = Request.RawUrl.Remove(position, Request.RawUrl.ToString().Length - position);
            else
				URL = Request.RawUrl;
            lblPrevMonth.Text = "<a class='caltopbutton' href=\"" + HttpUtility.HtmlEncode(URL) + "?date=" + Script + "&formloc=" + HttpUtility.UrlEncode(Request.QueryString["formloc"]) + 
					"\"><img align=absmiddle border=0 alt='" + GlobalString("@Prev") + "' src='" + Global.SelectedSkinVPath + "Images/Icons/ArrowLeft.gif'> " + GlobalString("@Prev") + "</a>";
		}
			
		/// <summary>
		/// Returns false only when DateTime.Parse throws FormatException; other exceptions, such as
		/// for a null string, reach the caller.
		/// </summary>
		public static bool IsDate(string strDate) 
		{ 
			bool IsDate = true;

			try 
			{ 
				DateTime.Parse(strDate); 
			}  
			catch (FormatException) 
			{ 
				IsDate = false; 
			}
			return IsDate;
		}
	
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
