/*
 * Popup that lists the current user's calendars in a tree so one can be picked as the target of an
 * event move. Each node's value is "owner|calendarId", and _calendarMap indexes the nodes by that
 * key. The node whose owner and ID match the "user" and "cal" query values starts selected. OK
 * hands the hidden-field selection back to the opener through ReturnData and then closes the
 * popup.
 */
using System;

using System.Collections.Generic;

using System.Web;
using System.Web.UI;

using System.Linq;



using ZallaLio.Config;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.Sharing;

using EvbeDex.Web.WebControls;
using EvbeDex.Web.WebControls.Configuration;
using EvbeDex.Web;
using EvbeDex.HyperControls;

using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Calendar;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;

using RenbeRix.UserControls;
using EvbeDex.Common.Utilities;
using EvbeDex.Common.Text;

namespace RenbeRix.Main
{
	public class frmMoveEvent : CustomPage
	{
        private Dictionary<String, HyperTreeViewNode> _calendarMap;

        protected System.Web.UI.WebControls.HiddenField selectedCalendar;
        protected EvbeDex.HyperControls.HyperTreeView treeCalendars;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnClose;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnOK;

        protected override void OnInit(EventArgs e)
        {
            // Created in OnInit, before Page_Load adds nodes to it.
            _calendarMap = new Dictionary<string, HyperTreeViewNode>();
            
            btnOK.Click += btnOK_Click;
            
            base.OnInit(e);
        }
        
		protected void Page_Load(object sender, EventArgs e)
		{
            Title = GlobalStrings.Move;

            AddCalendars();
        }

		void btnOK_Click(object sender, EventArgs e)
		{
            // The hidden field value is trimmed and sanitized for script, then placed inside a
            // single-quoted JavaScript string.
            string cmd = String.Format("ReturnData('{0}');", selectedCalendar.Value.Trim().SanitizeForScript());

            ScriptManager.RegisterStartupScript(this, GetType(), "getCalendar", cmd + " ClosePopup();", true);
		}

        void AddCalendars()
        {
            var setting = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
            var fav = setting.CalendarSettings;

            // Calendars
            foreach (var calendar in fav.ViewSettings.Where(p => p.Type == ZallaLio.Config.Sharing.ShareType.Calendar))
            {
                // The default calendar gets an empty ID, so its key is the owner followed by "|"
                // alone.
                var calId = calendar.IsDefault ? string.Empty : calendar.UID;
                AddCalendar(Global.CurrentUser.UserName, calId, calendar.FriendlyName);
            }
        }

        void AddCalendar(string owner, string cal, string fname)
        {
            var key = $"{owner}|{cal}";
            // The hashed key gives each label a span id of the form "cal" plus the hash.
            var hash = TextHelper.HashString(key);
            var text = $"<span id='cal{hash}'>{fname.SanitizeForHtml()}</span>";

            var node = CreateNode(text);
            node.Value = key;
            node.Attributes["cal"] = key;

            treeCalendars.Nodes.Add(node);

            _calendarMap[key] = node;

            // Preselects the node only when both the owner and the calendar ID match the query
            // string.
            bool isSharedCal = owner.EqualsInvariant(Request.QueryString["user"]) && cal.EqualsInvariant(Request.QueryString["cal"]);
            if (isSharedCal)
                node.Selected = true;
        }

        void AddCalendar(ShareConnectorData scd)
        {
            AddCalendar(scd.OwnerUsername, scd.ItemID, scd.FriendlyName);
        }

        HyperTreeViewNode CreateNode(string text)
        {
            // Each node's client command is "return false;".
            return new HyperTreeViewNode
            {
                Text = text,
                ClientSideCommand = "return false;"
            };
        }
	}
}
