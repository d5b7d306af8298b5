/*
 * A test page whose Start button, wired up in OnInit, asks the remote wrapper for the current
 * user's inbox message list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RenbeRix.Main
{
    public partial class frmTest : RenbeRix.HelperClasses.CustomPage
    {
        protected override void OnInit(EventArgs e)
        {
            // The handler is attached before base.OnInit runs, so the click is wired before any
            // later page events fire.
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            // Start index 0 and count int.MaxValue request the whole folder, sorted by date.
            HelperClasses.RemoteWrapper.GetMessageList(Global.CurrentUser, "someone@mail.example", "inbox", 0, int.MaxValue, ZallaLio.RemoteInterface.DataClasses.MessageSortType.Date, true);
            
        }
    }
}
