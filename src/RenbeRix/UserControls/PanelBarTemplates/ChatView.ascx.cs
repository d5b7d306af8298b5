/*
 * Chat panel-bar item that sets its header and filter-box label from the global strings before the
 * base class initializes. It also exposes the current theme's skin folder for the markup to use.
 */
using System;
using RenbeRix.HelperClasses;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using System.Web.UI.HtmlControls;

namespace RenbeRix.UserControls.PanelBarTemplates
{
    public partial class ChatView : HelperClasses.Misc.ZallaLioPanelItem
    {
        protected HtmlGenericControl SectionHeader;
        protected HtmlGenericControl FilterBoxLabel;
        protected ScriptBlock ScriptBlock1;

        /// <summary>
        /// Joins the virtual skin root, the page theme and a trailing slash, so callers can append
        /// image paths directly.
        /// </summary>
        public string SkinPath
        {
            get
            {
                return WebPath.VirtualSkinPath + Page.Theme + "/";
            }
        }

        #region Page Event Handlers

        protected override void OnInit(EventArgs e)
        {
            SectionHeader.InnerText = GlobalStrings.Chat;
            FilterBoxLabel.InnerText = GlobalStrings.FilterBarSearchString;
            base.OnInit(e);
        }
        
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
