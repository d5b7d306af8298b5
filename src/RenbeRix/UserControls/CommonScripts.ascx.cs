/*
 * Server control that writes script tags for the page's client-side JavaScript, optionally
 * preceded by jQuery from a CDN or a local copy. At render time a specific script name, if set,
 * takes precedence over the semicolon-separated Mask, and an empty Mask falls back to a default
 * path. The designer class makes the control render nothing in the visual designer. View state is
 * turned off, and the output is rebuilt on each render.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web;

namespace RenbeRix.UserControls
{
	public class CommonScriptsDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			return "";
		}
	}


	[ToolboxData("<{0}:CommonScripts runat=server />")]
	[Designer(typeof(CommonScriptsDesigner))]
	public class CommonScripts : Literal
	{
		/// <summary>
		/// Static, so changing it affects every instance in the application at once.
		/// </summary>
		public static bool UseCDN = true;

		public CommonScripts()
		{
			this.Mask = "";
		}

		/// <summary>
		/// <para>
		/// The wildcard matching string for the client-side javascript specific file(s).
		/// This is the URL relative to the web application root that is responsible for
		/// returning the requested client-side javascript file(s).<br />
		/// 
		/// Separate each path with a semi-colon (;).
		/// </para>
		/// <para>
		/// For example:<br />
		/// ";Common/Standards;General/common;tiny_mce/tiny_mce.js"</para>
		/// </summary>
		[Category("Behavior")]
		[DefaultValue("")]
		[Bindable(true)]
		public string Mask
		{
			get;
			set;
		}

		[Category("Behavior")]
		[Bindable(true)]
		[DefaultValue("false")]
		public bool IncludeJQuery
		{
			get;
			set;
		}

		public string SpecificJavascript
		{
			get;
			set;
		}

		/// <summary>
		/// Walks up the Parent chain and returns the first CustomPage ancestor, or null when the
		/// chain ends without one.
		/// </summary>
		public RenbeRix.HelperClasses.CustomPage ParentPage
		{
			get
			{
				RenbeRix.HelperClasses.CustomPage page = null;
				Control ctl = this;
				while (!(ctl is RenbeRix.HelperClasses.CustomPage) && ctl != null)
				{
					ctl = ctl.Parent;
					if (ctl is RenbeRix.HelperClasses.CustomPage)
						page = (RenbeRix.HelperClasses.CustomPage) ctl;
				}
				return page;
			}
		}

		protected override void OnInit(EventArgs e)
		{
			this.EnableViewState = false;
			base.OnInit(e);
		}

		protected override void Render(HtmlTextWriter output)
		{
			// Assigning the default here also changes Mask on this instance for any later reads.
			if (Mask.IsNullOrEmpty())
				Mask = ";Specific/Track";

			if(IncludeJQuery || SpecificJavascript.ContainsInvariantSafe("jQuery"))
			{
				if(UseCDN)
				{
					EvbeDex.Web.HttpHandlers.CommonJSHandler.GetJQueryCode(Page, output, "1.7.1", "1.8");
				}
				else
				{
					output.Write("<script type=\"text/javascript\" src=\"" + EvbeDex.Web.HttpHandlers.CommonJSHandler.GetCommonJSLink(Page, "Specific/_jquery") + "\"></script>");
				}
			}

			// Example: SpecificJavascript "Calendar" produces a link for "Specific/Calendar" and
			// ignores Mask; when it is empty, Mask is passed to the link builder as is.
			if (SpecificJavascript.HasValue())
				output.Write("<script type=\"text/javascript\" src=\"" + EvbeDex.Web.HttpHandlers.CommonJSHandler.GetCommonJSLink(Page, "Specific/" + SpecificJavascript) + "\"></script>");
			else
				output.Write("<script type=\"text/javascript\" src=\"" + EvbeDex.Web.HttpHandlers.CommonJSHandler.GetCommonJSLink(Page, Mask) + "\"></script>");
		}
	}
}
