using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RenbeRix.UserControls
{
	/// <summary>
	///		Summary description for CalendarDropDown.
	/// </summary>
	public class CalendarDropDown : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label scriptFunc;
		protected System.Web.UI.WebControls.TextBox txtDate;
		protected System.Web.UI.WebControls.Label lblDate;
		protected System.Web.UI.WebControls.Label lblStaticDate;
	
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

		#region Public properties

	    public string FormName
	    {
		    get
		    {
			    // An empty or missing form name falls back to "Form1", which the calendar popup
			    // script uses to find the text box.
			    if (ViewState["___FormName___"] == null || (string) ViewState["___FormName___"] == string.Empty)
				{
					ViewState["___FormName___"] = "Form1";
				}
				
				return (string) ViewState["___FormName___"];
		    }
		    set
		    {
			    ViewState["___FormName___"] = value;
		    }
	    }

	    public string DateValue
		{
			get
			{
				return txtDate.Text;
			}
			set
			{				
				// The minimum and maximum dates are treated as "no date", which shows an empty box
				// and "[No Date]" in the read-only label.
				if (value == DateTime.MinValue.ToShortDateString() || 
					value == DateTime.MaxValue.ToShortDateString())
				{
					txtDate.Text = "";
					lblStaticDate.Text = "[No Date]";
				}
				else
				{
					txtDate.Text = value;
					lblStaticDate.Text = value;
				}
			}
		}

		/// <summary>
		/// When disabled, the text box and button are hidden and the read-only date label is shown
		/// in their place.
		/// </summary>
		public bool Enabled
		{
			get 
			{
				return txtDate.Enabled;
			}
			set
			{
				txtDate.Enabled = value;
				txtDate.Visible = value;
				lblDate.Visible = value;
				lblStaticDate.Visible = !value;
			}
		}

		#endregion

		#region Events

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The function name carries the control's UniqueID with ':' and '$' changed to '_' so that
			// several calendars on one page each get their own script function. The {2} and {3}
			// arguments supply the literal braces that String.Format would otherwise read as
			// placeholders.
			scriptFunc.Text = string.Format(
				"{4}<SCRIPT language=javascript>{4}" +
				"  function show_calendar{0}(formloc, caldate) {4}" +
				"  {2}{4}" + 
				"    caldate = caldate.replace(\"/\",\".\"); {4}" +
				"    nWindow = window.open(\"{1}Calendar/frmPopupCalendar.aspx?date=\"+caldate+\"&formloc=\"+formloc, \"PopupCalendar\", \"toolbar=0,width=255,height=250,resizable=0\"); {4}" +
				"  {3}{4}" +
				"</SCRIPT>{4}",
				UniqueID.Replace(':', '_').Replace('$', '_'),
				EvbeDex.Web.WebPath.VirtualAppPath,
				"{",
				"}",
				Environment.NewLine
				);

			// The onclick handler reaches the text box as FormName.<id>_txtDate, so FormName has
			// to match the enclosing form's name.
			lblDate.Text = string.Format("<a onclick=\"show_calendar{2}(\'{0}.{2}_txtDate\', {0}.{2}_txtDate.value)\"  onmouseover='document[\"{2}_DateDropdownButtonImg\"].src = \"{1}images/BTN-calenderdrop-h.gif\"; return true;'  onmouseout='document[\"{2}_DateDropdownButtonImg\"].src = \"{1}images/BTN-calenderdrop-n.gif\"; return true;'  name=\"{2}_DateDropdownButton\"><IMG align=\"absmiddle\" name=\"{2}_DateDropdownButtonImg\" src=\"{1}images/BTN-calenderdrop-n.gif\" border=\"0\"></A>",
				FormName,
				EvbeDex.Web.WebPath.VirtualAppPath,
				this.UniqueID.Replace(':', '_').Replace('$', '_'));

			// Setting the value to itself copies any posted text into the read-only label and
			// applies the "no date" handling again.
			DateValue = DateValue; // Keep this here

		}
		#endregion
	}
}
