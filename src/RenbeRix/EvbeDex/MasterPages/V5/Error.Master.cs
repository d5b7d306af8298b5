using System;
using System.Linq;
using System.Web.UI.WebControls;
using EvbeDex.Web.HttpHandlers;

#region Namespaces

using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;

#endregion

namespace EvbeDex.MasterPages.V5
{
	/// <summary>
	/// V5 Master Page
	/// </summary>
    public class Error : CustomMasterPage
	{
        /// <summary>
        /// The head1 | System.Web.UI.HtmlControls.HtmlHead
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        /// <summary>
        /// The fav icon1 | EvbeDex.Web.Controls.FavIconControl
        /// </summary>
        protected FavIconControl FavIcon1;
        /// <summary>
        /// The form1 | System.Web.UI.HtmlControls.HtmlForm
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// Label6
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::EvbeDex.Web.Controls.GlobalizedLabel Glbl6;

        /// <summary>
        /// The mPH | System.Web.UI.WebControls.ContentPlaceHolder
        /// </summary>
        protected  System.Web.UI.WebControls.ContentPlaceHolder MPH;
        /// <summary>
        /// The scripts1 | EvbeDex.Web.Controls.JavascriptIncludeControl
        /// </summary>
        protected EvbeDex.Web.Controls.JavascriptIncludeControl Scripts1;
        /// <summary>
        /// The scripts | System.Web.UI.WebControls.ContentPlaceHolder
        /// </summary>
        protected System.Web.UI.WebControls.ContentPlaceHolder Scripts;

		/// <summary>
		/// Page_Load 
		/// </summary>
		/// <param name="sender">Sender of the event | object</param>
		/// <param name="e">Event data | EventArgs</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The two registrations are kept separate, and their order decides the order the
            // stylesheets are added in.
            CommonCssHandler.RegisterCommonCssFile(this, "Common/;FontAwesome;Mail/;HyperControls/");
            // Registered after the common set, so its rules can override those of the earlier
            // stylesheets.
            CommonCssHandler.RegisterCommonCssFile(this, "Inner/");
        }
	}
}
