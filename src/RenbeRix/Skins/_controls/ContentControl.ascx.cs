/*
 * Exposes read-only string properties for a skin's markup to bind to. Most values are read from
 * the nearest enclosing CustomPage, which is found again on every access by walking up the control
 * tree. Nothing is cached, so each get reflects the page's current values. TipText and
 * SectionTitle return ready-made HTML fragments, or an empty string when there is nothing to show.
 */
namespace RenbeRix.Skins._controls
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using EvbeDex.Web;
	using RenbeRix.HelperClasses;

	public class ContentControl : System.Web.UI.UserControl
	{
		/// <summary>
		/// Starts at this control and follows Parent links until it reaches a CustomPage, which it
		/// returns. It returns null if the chain ends without one, so the properties that
		/// dereference it need the control to sit inside a CustomPage.
		/// </summary>
		public CustomPage ParentPage
		{
			get
			{
				CustomPage thispage = null;
				System.Web.UI.Control tempParent = this;

				while ((!(tempParent is CustomPage)) && (tempParent != null))
				{
					tempParent = tempParent.Parent;
					if (tempParent is CustomPage)
					{
						thispage = (CustomPage)tempParent;
					}
				}
				return thispage;
			}
		}

		public string PageTitle
		{
			get
			{
				object ret = this.ParentPage.ApplicationTitleString;
				// A null title becomes an empty string, so markup never renders "null".
				return ret != null ? (string)ret : string.Empty;
			}
		}

		public string HeadItems
		{
			get
			{
				return ParentPage.HeadItems;
			}
		}

		public string Copyright
		{
			get
			{
				return ResourceManager.GetGlobalResourceString("@Copyright1") + " " + ResourceManager.GetGlobalResourceString("@Copyright2");
			}
		}

		public string ProductTitle
		{
			get
			{
				string assemblyVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3);
				// Removes the HTML trademark entity from the friendly name and appends the
				// version, for example "Name 2.4.1".
				return CustomPage.ApplicationFriendlyName.Replace("&#8482;", "") + " " + assemblyVersion;
			}
		}

		public string FooterContent
		{
			get
			{
				object content = this.ParentPage.FooterContent;
				return content.ToString();
			}
		}

		public string VR
		{
			get
			{
				return WebPath.VirtualAppPath;
			}
		}

		public string TipText
		{
			get
			{
				object message = this.ParentPage.TipText;
				// The tip text is shown only when neither a success nor a failure message is set.
				string tip = message != null ? (string)message : string.Empty;

				message = this.ParentPage.ResultSuccess;
				string success = message != null ? (string)message : string.Empty;

				message = this.ParentPage.ResultFailure;
				string failure = message != null ? (string)message : string.Empty;

				System.Text.StringBuilder ret = new System.Text.StringBuilder();
				// Only one div is emitted, chosen in the order success, then failure, then tip. If
				// both success and failure are set, only the success message appears.
				if (success.Length > 0)
				{
					ret.AppendFormat("<div class='tiptextsuccess'>{0}</div>", success);
				}
				else if (failure.Length > 0)
				{
					ret.AppendFormat("<div class='tiptextfailure'>{0}</div>", failure);
				}
				else if (tip.Length > 0)
				{
					ret.AppendFormat("<div class='tiptext'>{0}</div>", tip);
				}

				return ret.ToString();
			}
		}

		public string ServerTime
		{
			get
			{
				return EvbeDex.Web.CustomPageBase.ServerTimeString;
			}
		}

        public string DomainTitle
        {
            get
            {
                // Returns an empty string both when no user is signed in and when the user has no
                // domain.
                if (Global.CurrentUser != null && Global.CurrentUser.domain != null)
                {
                    return Global.CurrentUser.domain;
                }
                return "";
            }
        }

		public string SectionTitle
		{
			get
			{
				object titleObject = this.ParentPage.Title;
				string title = titleObject == null ? string.Empty : (string)titleObject;
				// A null or empty title yields no markup at all, rather than an empty span.
				if (title != "")
				{
                    return "<span class='titletext'><font size=3>" + title + "</font></span>";
				}
				else
					return "";
			}
		}

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so that the Load handler is attached
			// before Load fires.
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
