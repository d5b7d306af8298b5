/*
 * Renders a one-month popup calendar from the "date" query value, which carries its slashes as
 * dots. CreateCalendar parses that date and writes the month name and year into two labels. It
 * fills Table2 with day links that call the client function close_calendar with an M/d/yyyy
 * string. It also builds previous and next month links back to the same page, carrying the shifted
 * date and the incoming formloc value, so each step is a fresh GET handled the same way.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RenbeRix.Calendar
{
	public class frmPopupCalendar : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Table Table3;
		protected System.Web.UI.WebControls.Table Table2;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.Label lblPrevMonth;
		protected System.Web.UI.WebControls.Label lblNextMonth;


		private void Page_Load(object sender, System.EventArgs e)
		{
			CreateCalendar();
		}
	
		private void CreateCalendar()
		{
			System.DateTime dtDate;
			string strTest;

			try
			{
				// Dots become slashes again so values written by the navigation links parse back.
				// A missing parameter or an unparsable value falls into the catch, and the
				// calendar then shows the current month.
				strTest = Request.QueryString["date"].ToLower().Replace('.','/');
				dtDate = DateTime.Parse(strTest);
			}
			catch
			{
		
				dtDate = DateTime.Now;
			}
				
			// AddMonths clamps to the target month's length, so January 31 plus one month lands on
			// the last day of February.
			DateTime  dtNextMonth = dtDate.AddMonths(1);
			
			DateTime  dtPrevMonth = dtDate.AddMonths(-1);


			// One past the month length is the stop value for the counter below. For example, a
			// 31-day month gives 32, so days 1 to 31 are written and the loops break at 32.
			int numOfDays	= DateTime.DaysInMonth(dtDate.Year,dtDate.Month) + 1;

			DateTime dtFirstDay	= new DateTime(dtDate.Year, dtDate.Month, 1);

			int intDayOfWeek = (int)dtFirstDay.DayOfWeek;
			int intStartDay;
			if (intDayOfWeek == 7 )
				intStartDay = 0;
			else
				intStartDay = intDayOfWeek;

			string strNextMonth;
			string strTemplate;

			int intIndexQueryString;

			int intRow;
			int intCell;
			int intCounter;
			int intCounterRow;
		
		
			switch(dtDate.Month)
			{
				
				case 1:
					Label1.Text = "January";
					break;
				case 2:
					Label1.Text = "February";
					break;
				case 3:
					Label1.Text = "March";
					break;
				case 4:
					Label1.Text = "April";
					break;
				case 5:
					Label1.Text = "May";
					break;
				case 6:
					Label1.Text = "June";
					break;
				case 7:
					Label1.Text = "July";
					break;
				case 8:
					Label1.Text = "August";
					break;
				case 9:
					Label1.Text = "September";
					break;
				case 10:
					Label1.Text = "October";
					break;
				case 11:
					Label1.Text = "November";
					break;
				case 12:
					Label1.Text = "December";
					break;
				
			}

			Label2.Text	= dtDate.Year.ToString();
			intCounter = 1;

			// Six rows of seven cells hold the largest case: a 31-day month starting in column 6
			// needs 6 + 31 = 37 cells. Table2 must already contain these rows and cells in its
			// markup.
			for( intRow = 0; intRow <= 5; intRow++)
			{
				// Only the first row starts at the weekday column of the 1st, where Sunday is
				// column 0. Later rows start at column 0, and cells after the last day keep their
				// markup content.
				if(intRow ==0)
				{
					for( intCell=intStartDay; intCell <=6; intCell++)
					{
						if(intCounter == numOfDays)
						{break;}
						strTemplate = "<A HREF='#' class=\"calcelllink\" OnClick=\"close_calendar('" +  dtDate.Month + "/" + intCounter + "/" + dtDate.Year + "');\">" + intCounter + "</A>";	
						Table2.Rows[intRow].Cells[intCell].Text = strTemplate;
						intCounter++;
					}
				}
				else
				{
					for( intCounterRow=0; intCounterRow <=6; intCounterRow++)
					{
						if(intCounter == numOfDays)
						{
							break;
						}
						strTemplate = "<A HREF='#' class=\"calcelllink\" OnClick=\"close_calendar('" +  dtDate.Month + "/" + intCounter + "/" + dtDate.Year + "');\">" + intCounter + "</A>";	
						Table2.Rows[intRow].Cells[intCounterRow].Text = strTemplate;
						intCounter++;
					}
				}
						
			}

			// The short date follows the current culture. Its slashes become dots so the date
			// travels as one query value, and the parse above reverses this.
			strNextMonth = dtNextMonth.ToShortDateString();
			strNextMonth = strNextMonth.Replace("/",".");

			// Drops the query string from the raw URL, so the link targets the same page path with
			// only date and formloc.
			intIndexQueryString = Request.RawUrl.IndexOf("?");

			if (intIndexQueryString > 0)
			{
				strTest =  Request.RawUrl.Remove(intIndexQueryString,  Request.RawUrl.ToString().Length - intIndexQueryString);
			}
			else
			{
				strTest = Request.RawUrl;
			}

			lblNextMonth.Text = "<a class='calbutton' href=\"" + HttpUtility.HtmlAttributeEncode(strTest) + "?date=" + HttpUtility.UrlEncode(strNextMonth) + "&formloc=" + HttpUtility.UrlEncode(Request.QueryString["formloc"]) + "\">&gt;&gt;</a>";

			strNextMonth = dtPrevMonth.ToShortDateString();
			strNextMonth = strNextMonth.Replace("/",".");

			intIndexQueryString = Request.RawUrl.IndexOf("?");

			if (intIndexQueryString > 0)
			{
				strTest =  Request.RawUrl.Remove(intIndexQueryString,  Request.RawUrl.ToString().Length - intIndexQueryString);
			}
			else
			{
				strTest = Request.RawUrl;
			}

			lblPrevMonth.Text = "<a class='calbutton' href=\"" + HttpUtility.HtmlAttributeEncode(strTest) + "?date=" + HttpUtility.UrlEncode(strNextMonth) + "&formloc=" + HttpUtility.UrlEncode(Request.QueryString["formloc"]) + "\">&lt;&lt;</a>";


		}

		/// <summary>
		/// Only a FormatException becomes false. Any other exception from DateTime.Parse reaches
		/// the caller.
		/// </summary>
		public static bool IsDate(string strDate)
		{

			bool blReturn = true;
			try
			{
				DateTime  dtDate = DateTime.Parse(strDate);
			}
			catch (FormatException)
			{
				blReturn = false;
			}

			return blReturn;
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
