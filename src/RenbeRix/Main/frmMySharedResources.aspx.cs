/*
 * Lists the current user's shared resources (contacts, calendar, notes, tasks and each shared mail
 * folder) in a grid with a permission count per row, and lets the user strip all permissions from
 * the checked rows. BuildGrid asks RemoteWrapper which fixed items and which folders are shared
 * and passes each one to BuildRow. BuildRow parses the sharing type back out of the row's edit
 * query string so it can count that share's users. Each row's TypeData is the checkbox value that
 * DeleteIcon_Click hands to DoDelete. The grid is built on first load, after a delete and when the
 * grid asks to regenerate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config;
using EvbeDex.Web;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses.Users;
using EvbeDex.Common.Utilities;
using SmartAssembly.Attributes;

namespace RenbeRix.Main
{
    public class frmMySharedResources : CustomPage
    {
        #region Controls

        protected EvbeDex.Web.WebControls.MenuBar menuSharedResources;
        protected EvbeDex.Web.WebControls.MenuItem btnAdd;
        protected EvbeDex.Web.WebControls.MenuItem btnEdit;
        protected EvbeDex.Web.WebControls.MenuItem btnDelete;
        protected EvbeDex.Web.WebControls.MenuContext HyperContextMenu1;
        protected System.Web.UI.UpdatePanel UP1;
        protected EvbeDex.HyperControls.HyperGrid HyperGrid1;

        #endregion

        #region Event Handling

        protected override void OnInit(EventArgs e)
        {
            this.btnAdd.Click += new EventHandler(btnAddShare_Click);
            this.btnDelete.Click += new EventHandler(DeleteIcon_Click);
            this.Load += new EventHandler(frmMySharedResources_Load);

            base.OnInit(e);
        }

        private void frmMySharedResources_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.SharedResources;
            
            // Binds the edit and delete menu items to the grid's context menu, so they act on the
            // grid's selected or checked rows.
            HyperContextMenu1.CreateContext(HyperGrid1, null, this.btnEdit, this.btnDelete);

            // On postback the grid keeps its own state, so it is rebuilt only by the delete
            // handler or the regenerate event.
            if (!IsPostBack)
                BuildGrid();
        }

        private void BuildGrid()
        {
            ShowGridFooter = true;
            List<GridItem> dt = new List<GridItem>();

            //add contacts
            if (RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.AddressBook, ""))
            {
                // An empty data value after "&data=" stands for the whole item rather than a named
                // object; the same pattern is used for calendar, notes and tasks.
                BuildRow(dt, GlobalStrings.MyContacts, GlobalStrings.Contacts, SharingItem.AddressBook.ToString(), "type=" + SharingItem.AddressBook.ToString() + "&data=");
            }

            //add calendar
            if (RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Calendar, ""))
            {
                BuildRow(dt, GlobalStrings.MyCalendar, GlobalStrings.Calendar, SharingItem.Calendar.ToString(), "type=" + SharingItem.Calendar.ToString() + "&data=");
            }

            //add notes
            if (RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Notes, ""))
            {
                BuildRow(dt, GlobalStrings.MyNotes, GlobalStrings.Notes, SharingItem.Notes.ToString(), "type=" + SharingItem.Notes.ToString() + "&data=");
            }

            //add tasks
            if (RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Tasks, ""))
            {
                BuildRow(dt, GlobalStrings.MyTasks, GlobalStrings.Tasks, SharingItem.Tasks.ToString(), "type=" + SharingItem.Tasks.ToString() + "&data=");
            }

            //add folders
            foreach (Folder f in RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress))
            {
                if (RemoteWrapper.IsItemShared(Global.CurrentUser, SharingItem.Folder, f.Name))
                {
                    // The folder name is URL-encoded in the edit string but kept raw in TypeData
                    // after a "|" separator; the translated name, when set, is what the row
                    // displays.
                    BuildRow(dt, f.Name, GlobalStrings.Folder, SharingItem.Folder.ToString() + "|" + f.Name, "type=Folder&data=" + HttpUtility.UrlEncode(f.Name), f.TranslatedName);
                }
            }

            // Column field names must match GridItem property names exactly, because the grid
            // binds by name.
            HyperGrid1.Columns = new List<EvbeDex.HyperControls.HGDataColumn>()
            {
                new EvbeDex.HyperControls.HGUrlColumn("EditUrl", EvbeDex.Web.WebPath.VirtualAppPath + "Main/{0}"),
                new EvbeDex.HyperControls.HGCheckBoxColumn("TypeData"),
                new EvbeDex.HyperControls.HGDataColumn("Name", GlobalStrings.Resource),
                new EvbeDex.HyperControls.HGDataColumn("Resource", GlobalStrings.Type) { HorizontalAlign = HorizontalAlign.Center },
                new EvbeDex.HyperControls.HGNumberColumn("NumPermissions", GlobalStrings.NumPermissions) { HorizontalAlign = HorizontalAlign.Center }
            };


            //add default url column
            HyperGrid1.DoubleClickUrlColumn = (HyperGrid1.Columns[0] as EvbeDex.HyperControls.HGUrlColumn);

            // set delete callback on delete icon
            HyperGrid1.DeleteKeyCallback = btnDelete.GetDeleteScriptName();

            HyperGrid1.DataSource = dt;
            HyperGrid1.DataBind();

            // The secondary title shows how many resources are currently shared.
            SetSecondaryTitleToItemCount(dt.Count);
        }



        /// <summary>
        /// One grid row; the grid binds to its public properties by name.
        /// </summary>
        [Serializable, DoNotObfuscateType]
        private class GridItem
        {
            public string Name { get; set; }
            public string Resource { get; set; }
            public int NumPermissions { get; set; }
            
            public string TypeData { get; set; }
            public string EditUrl { get; set; }
        }

        /// <summary>
        /// The edit string must hold "type=" before "&amp;data=". For "type=Folder&amp;data=Inbox"
        /// the type runs from index 5 up to index 11, giving "Folder", and the data starts at 11 +
        /// 6 = 17, giving "Inbox" after URL-decoding. The type is parsed case-insensitively, and
        /// the permission count is the number of share users returned for that type and data.
        /// </summary>
        private void BuildRow(List<GridItem> dt, string name, string resource, string delete, string edit, string translated = null)
        {
            //grab the type from the edit string for the count
            string typeString = edit.Substring(edit.IndexOf("type=") + 5, edit.IndexOf("&data=") - (edit.IndexOf("type=") + 5));
            SharingItem type = (SharingItem)Enum.Parse(typeof(SharingItem), typeString, true);
            
            GridItem row = new GridItem
            {
                Name = translated != null ? translated : name,
                Resource = resource,
                EditUrl = "frmSharingPermissions.aspx?" + edit,
                TypeData = delete,
                NumPermissions = RemoteWrapper.GetShareUsers(Global.CurrentUser, type, HttpUtility.UrlDecode(edit.Substring(edit.IndexOf("&data=") + 6))).Length
            };
            dt.Add(row);
        }

        protected void btnAddShare_Click(object sender, EventArgs e)
        {
            Response.Redirect("frmSelectResource.aspx");
        }

        protected void DeleteIcon_Click(object sender, EventArgs e)
        {
            // CheckedRows yields the TypeData value of each checked row, such as "Calendar" or
            // "Folder|Inbox".
            foreach (string s in HyperGrid1.CheckedRows)
                DoDelete(s);

            // Rebuilds the grid so that removed shares and their counts disappear.
            BuildGrid();
        }

        /// <summary>
        /// Removes every user and group from one share. A value such as "Folder|Inbox" splits into
        /// type and object; if splitting yields anything other than two parts, nothing is removed.
        /// The type is parsed case-sensitively, which matches because TypeData comes from
        /// SharingItem.ToString().
        /// </summary>
        private void DoDelete(string delID)
        {
            //always clear all users from the share
            string parm = delID;
            string shareType = parm;
            string shareObj = "";
            
            // take off noise
            if (parm.Contains("|"))
            {
                string[] split = parm.Split('|');
                if (split.Length != 2)
                    return;

                shareType = split[0];
                shareObj = split[1];
            }

            SharingItem type = (SharingItem)Enum.Parse(typeof(SharingItem), shareType);

            foreach (ShareUser user in RemoteWrapper.GetShareUsers(Global.CurrentUser, type, shareObj))
            {
                // Entries with no user are group grants and are removed by group; all others are
                // removed by user.
                if (user.User == null)
                    RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, type, shareObj, true, user.Group);
                else
                    RemoteWrapper.RemoveShareuserFromShare(Global.CurrentUser, type, shareObj, false, user.User);
            }
        }

        #endregion


        /// <summary>
        /// Runs when the grid requests fresh data and rebuilds it from the current sharing state.
        /// </summary>
        protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
        {
            BuildGrid();
        }
    }
}
