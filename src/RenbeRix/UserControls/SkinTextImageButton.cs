/*
 * Link button that shows an optional theme image and a caption, and either navigates to
 * NavigateURL or posts back to raise Click. Render resolves the caption from a global resource
 * key, else a page-scoped resource key, else Text. It then writes an anchor wrapping the image and
 * caption. When no URL is set, the href runs the page's postback script for this control, and
 * RaisePostBackEvent then invokes the Click handlers. All properties are kept in view state.
 */
using System;
using System.ComponentModel;
using System.Web.SessionState;
using System.Web.UI;
using EvbeDex.Web;

namespace RenbeRix.UserControls
{
	[DefaultProperty("Text")]
	[ToolboxData("<{0}:SkinTextImageButton runat=server></{0}:SkinTextImageButton>")]
	[DefaultEvent("Click")]
    public class SkinTextImageButton : System.Web.UI.WebControls.WebControl, System.Web.UI.IPostBackEventHandler
	{
		/// <summary>
		/// Holds the handlers combined through the Click accessors. RaisePostBackEvent and OnClick
		/// both invoke it with empty event args.
		/// </summary>
		private System.EventHandler Click2;

		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string Text
		{
			get
			{
				return (string)(ViewState["Text"]);
			}

			set
			{
				ViewState["Text"] = value;
			}
		}

		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string ResourceIDPage
		{
			get
			{
				return (string)(ViewState["ResourceIDPage"]);
			}

			set
			{
				ViewState["ResourceIDPage"] = value;
			}
		}

		[Bindable(true), Category("Appearance"), DefaultValue("True")]
		public bool ShowText
		{
			get
			{
				// A missing view state entry means true, so captions show unless ShowText is set
				// to false.
				if (this.ViewState["ShowText"] == null)
					return true;
				else
					return (bool)this.ViewState["ShowText"];
			}
			set
			{
				this.ViewState["ShowText"] = value;
			}
		}

		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string ResourceIDGlobal
		{
			get
			{
				return (string)(ViewState["ResourceIDGlobal"]);
			}

			set
			{
				ViewState["ResourceIDGlobal"] = value;
			}
		}

		[Bindable(true), Category("Appearance"), DefaultValue("")]
		public string ImageFile
		{
			get
			{
				return (string)(ViewState["ImageFile"]);
			}

			set
			{
				ViewState["ImageFile"] = value;
			}
		}

		[Bindable(true), Category("Behavior"), DefaultValue("")]
		public string NavigateTarget
		{
			get
			{
				return (string)(ViewState["NavigateTarget"]);
			}

			set
			{
				ViewState["NavigateTarget"] = value;
			}
		}

		[Bindable(true), Category("Behavior"), DefaultValue("")]
		public string NavigateURL
		{
			get
			{
				return (string)(ViewState["NavigateURL"]);
			}

			set
			{
				ViewState["NavigateURL"] = value;
			}
		}

        protected override void Render(System.Web.UI.HtmlTextWriter output)
		{
			string strText = "";

			if(ResourceIDGlobal != null && ResourceIDGlobal.Length > 0)
			{
				strText = ResourceManager.GetGlobalResourceString(ResourceIDGlobal);
			}
			else if(ResourceIDPage != null && ResourceIDPage.Length > 0)
			{
				string prefix = "RenbeRix.";
				// A compiled page's runtime type derives from its code-behind class, so BaseType
				// gives that class's full name. For example, "RenbeRix.Admin.Users" becomes
				// "Admin.Users", and a ResourceIDPage of "Title" looks up "Admin.Users_Title".
				string pageName = this.Page.GetType().BaseType.ToString();
				
				// Remove prefix
				if (pageName.StartsWith(prefix))
					pageName = pageName.Substring(prefix.Length);

				strText = ResourceManager.GetGlobalResourceString(pageName + "_" + ResourceIDPage, pageName + "_");
			}
			else
				strText = Text;
            
			if (NavigateURL != null && NavigateURL.Length > 0)
			{
				output.AddAttribute( "href", NavigateURL );
				if (NavigateTarget != null && NavigateTarget.Length > 0)
					output.AddAttribute( "target", NavigateTarget );
			}
			else
			{
				// With no URL, a click posts the form back with this control as the event target,
				// which leads to RaisePostBackEvent.
				output.AddAttribute( "href", "javascript:" + this.Page.GetPostBackEventReference(this) );
				if (NavigateTarget != null && NavigateTarget.Length > 0)
					output.AddAttribute( "target", NavigateTarget );
			}
            
			// A tabindex of -1 keeps the link out of the keyboard tab order.
			output.AddAttribute("tabindex", "-1");

			if (CssClass != null && CssClass.Length > 0)
				output.AddAttribute( "class", CssClass );
            
			// This Render writes the tag itself rather than rendering the base attributes, so an
			// onClick set through Attributes has to be copied explicitly.
			if (this.Attributes["onClick"] != null && this.Attributes["onClick"] != "")
				output.AddAttribute("onClick", this.Attributes["onClick"]);
            
			output.RenderBeginTag( HtmlTextWriterTag.A );

			if(this.ImageFile != null && this.ImageFile.Length > 0)
			{
				if (Site != null && Site.DesignMode)
					output.AddAttribute("src", "/RenbeRix3/Skins/_default/Images/" + this.ImageFile);
				else
					output.AddAttribute("src", WebPath.VirtualSkinPath + Page.Theme + "/" + "Images/" + this.ImageFile);

				output.AddAttribute("align", "absmiddle");
				output.AddAttribute("border", "0");

				output.RenderBeginTag("img");
				output.RenderEndTag();
			}

			if (ShowText)
			{
				if(strText != null && strText.Length > 0)
				{
					output.Write(" " + strText + "");
				}
				else
				{
					// When no caption is found, the control ID is shown in brackets, e.g. "
					// [btnSave]".
					output.Write(" [{0}]", this.ID);
				}
			}
			output.RenderEndTag();
		}

		/// <summary>
		/// The event argument is ignored, so every postback aimed at this control raises Click.
		/// </summary>
		public void RaisePostBackEvent(string eventArgument)
		{
			if(Click2 != null)
				Click2(this, System.EventArgs.Empty);
		}

		public event EventHandler Click
		{
			add
			{
				Click2 = (EventHandler) Delegate.Combine(Click2, value);
			}
			remove
			{
				Click2 = (EventHandler) Delegate.Remove(Click2, value);
			}
		}

		protected virtual void OnClick(EventArgs e)
		{
			if(Click2 != null)
				Click2(this, System.EventArgs.Empty);
		}
	}
}
