/*
 * Date input made of a child text box and a calendar icon link that opens a popup page for picking
 * a date. OnInit builds the text box and registers the shared client script. OnLoad copies the
 * text box's text into DateValue, and Render writes the box and link, or plain text when disabled.
 * DateValue lives in view state and is mirrored into the text box whenever it is set after OnInit.
 * FormName must name the client form that holds the text box, because the link's script reaches
 * the box through it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using EvbeDex.Web;

namespace RenbeRix.UserControls
{
	/// <summary>
	///		Summary description for PopupCalendar.
	/// </summary>
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:PopupCalendar runat=server></{0}:PopupCalendar>")]
	public class PopupCalendar : System.Web.UI.WebControls.WebControl
	{
		protected TextBox txtDate;

		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string DateValue
		{
			get
			{
				return (string)ViewState[ "DateValue" ];
			}
            set
            {
                // The short-date strings of DateTime.MinValue and DateTime.MaxValue count as "no
                // date", so binding an unset DateTime gives an empty box.
                if (value == DateTime.MinValue.ToShortDateString() || value == DateTime.MaxValue.ToShortDateString())
                {
                    ViewState["DateValue"] = "";
                    if (txtDate != null)
                        txtDate.Text = "";
                }
                else
                {
                    ViewState["DateValue"] = value;
                    if (txtDate != null)
                        txtDate.Text = value;
                }
            }
		}

		[Bindable(true), DefaultValue("Form1"), Category("Behavior")]
		public string FormName
		{
			get
			{
				return (string)ViewState[ "FormName" ];
			}
			set
			{
				ViewState[ "FormName" ] = value;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Copies the text box's current text into DateValue, so the value kept in view state
			// follows what the box holds.
			this.DateValue = txtDate.Text;
		}

		protected override void OnInit(EventArgs e)
		{
			this.txtDate = new TextBox();
			this.txtDate.ID = String.Format("{0}_txtDate", this.ClientID);
			this.txtDate.Width = Unit.Pixel( 78 );
			this.txtDate.Style["Width"] = "78px";
			this.txtDate.Text = this.DateValue;
			this.Controls.Add( txtDate );

			// Registered under one key, so several calendars on a page emit the script once. The
			// script replaces the first slash of the date with a dot before passing it to the
			// popup page.
			this.Page.RegisterClientScriptBlock( "popupcalendar", String.Format(@"<SCRIPT language=javascript>
<!--
function show_calendar(formloc, caldate) 
{{
	caldate = caldate.replace(""/"","".""); 
	nWindow = window.open(""{0}Skins/_controls/PopupCalendar.aspx?date=""+caldate+""&formloc=""+formloc, 
		""PopupCalendar"", ""toolbar=0,width=255,height=250,resizable=0"");
}}
//-->
</SCRIPT>", WebPath.VirtualAppPath) );
			base.OnInit (e);
		}

		protected override void Render(HtmlTextWriter output)
		{
			if ( !this.Enabled )
			{
				if ( this.DateValue == "" )
					output.Write( ResourceManager.GetGlobalResourceString("UserControls.CalendarDropDown_NoDate") );
				else
					output.Write( this.DateValue );
				return;
			}

			// In the designer, the base tag and a fixed calendar image are drawn, because there is
			// no live page to resolve theme paths.
			if ( Site != null && Site.DesignMode )
			{
				base.Render( output );
				output.Write( " <IMG align=absmiddle src=\"/RenbeRix2/Skins/_Default/Images/Misc/Cal.gif\" border=0>" );
				return;
			}

			this.RenderChildren( output );
			
			// Placeholders are 0 the form name, 1 the theme's Images folder, 2 this control's
			// UniqueID and 3 the text box's UniqueID, with colons turned to underscores. For
			// example, form "Form1" and box "a:b" give onclick show_calendar('Form1.a_b',
			// Form1.a_b.value).
			output.Write( string.Format( @"
<a name=""{2}_btn""
	onclick=""show_calendar('{0}.{3}', {0}.{3}.value)"" 
	onmouseover='document[""{2}_img""].src = ""{1}Misc/Cal-h.gif""; return true;' 
	onmouseout='document[""{2}_img""].src = ""{1}Misc/Cal.gif""; return true;'> 
<IMG align=""absmiddle"" name=""{2}_img"" src=""{1}Misc/Cal.gif"" border=""0""></A>
", this.FormName, WebPath.VirtualSkinPath + Page.Theme + "/" + "Images/", this.UniqueID.Replace( ":", "_" ), this.txtDate.UniqueID.Replace( ":", "_" ) ) );
		}
	}
}
