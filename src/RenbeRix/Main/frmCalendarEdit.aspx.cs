/*
 * Edits an existing calendar view, or creates a new calendar. The id query value, shaped as
 * type|owner|uid, selects edit mode and the item. Items owned by the user, and any room item, are
 * read from and saved to the user's mail settings view list. Other items are matched among the
 * user's share connectors by owner and item id. On load the stored colour, name and second default
 * flag fill the controls. On save the changed values are written back. When the default flag
 * changes, every other own calendar view and shared calendar connector loses its flag, so at most
 * one default remains.
 */
using ZallaLio.Config;
using ZallaLio.Config.Calendaring;
using ZallaLio.Config.Sharing;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.Common.Utilities;
using EvbeDex.Web.Controls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Users;
using System;
using System.Linq;
using System.Web.UI;

namespace RenbeRix.Main
{
    public partial class frmCalendarEdit : CustomPage
    {
        #region Properties

        /// <summary>
        /// Defines whether the page is loading for create or edit mode
        /// </summary>
        private bool IsEditMode
        {
            // Edit mode depends only on the id query value; create mode is any request without it.
            get { return Request.QueryString["id"].HasValue(); }
        }

        private bool IsDefaultCalendar
        {
            get;
            set;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Initializes the page and wires up the event handlers.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            // Load is attached here rather than by name, so frmCalendarEdit_Load runs through this
            // subscription.
            Load += new EventHandler(frmCalendarEdit_Load);
            btnSave.Click += new System.EventHandler(this.btnSave_Click);

            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Runs in PreRender, after Load and the click handlers, on every create-mode request
            // including postbacks.
            if (!IsEditMode)
            {
                cpColor.Color = ColorFunctions.NextColor;
            }

            base.OnPreRender(e);
        }

        #endregion

        #region Private

        /// <summary>
        /// Handles the Load event of the frmCalendarEdit control.
        /// </summary>
        private void frmCalendarEdit_Load(object sender, EventArgs e)
        {
            Title = GlobalStrings.CalendarSettings;

            if (!IsPostBack)
            {
                // The dropdown is filled first so that its selected type reflects the id before
                // the item is looked up.
                PopulateResourceDropDown();

                if (IsEditMode)
                {
                    //the ID is in the format of type|owner|uid
                    var itemInfo = Request.QueryString["id"].Split('|');
                    // An id with fewer than three parts throws here, when the owner or uid index
                    // is read.
                    var itemType = itemInfo[0];
                    var owner = itemInfo[1];
                    var itemID = itemInfo[2];


                    // The type is compared with EqualsInvariant against both the enum name and a
                    // literal, so either spelling selects the room path.
                    bool thisIsRoomItem = itemType.EqualsInvariant(frmCalendarSettings.CalendarViewTypes.Room.ToString()) 
                        || itemType.EqualsInvariant("Room");

                    bool thisIsCalendarItem = itemType.EqualsInvariant(frmCalendarSettings.CalendarViewTypes.Calendar.ToString())
                        || itemType.EqualsInvariant("Calendar");

                    bool itemFound = false;

                    // The default checkbox and its warning apply only to calendar items; rooms and
                    // tasks hide both.
                    chkDefault.Visible = thisIsCalendarItem;
                    WarningMessage.Visible = thisIsCalendarItem;

                    if (owner == Global.CurrentUser.UserName | thisIsRoomItem)
                    {
                        // Own and room items live in the user's mail settings, so the whole
                        // settings object is fetched and searched by uid.
                        UserMailSettingsData userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                        CalendarTaskViewSettings view = userMailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == itemID);
                        if (view != null)
                        {
                            cpColor.Color = view.CalendarViewColor;
                            txtName.Text = view.FriendlyName;
                            chkDefault.Checked = view.IsDefault2;
                            // A room keeps its name; only the colour and flags can be changed for
                            // it.
                            txtName.ReadOnly = thisIsRoomItem;
                            itemFound = true;

                            // The warning is hidden when the view's IsDefault is set; that is a
                            // separate field from the IsDefault2 shown in the checkbox.
                            if (thisIsCalendarItem && view.IsDefault == true)
                            {
                                WarningMessage.Visible = false;
                            }
                        }

                    }

                    else
                    {
                        // Shared items never show the warning and are matched by both owner
                        // username and item id.
                        WarningMessage.Visible = false;
                        ShareConnectorData connector = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername == owner && p.ItemID == itemID);
                        if (connector != null)
                        {
                            cpColor.Color = connector.CalendarColor;
                            txtName.Text = connector.FriendlyName;
                            chkDefault.Checked = connector.IsDefault2;
                            // The checkbox is editable only when the share grants AdminViewOnly
                            // access.
                            chkDefault.Enabled = connector.Access == ShareAccess.AdminViewOnly;
                            itemFound = true;
                        }
                    }

                    //MASI-4392, disable the default calendar flag if this is the default calendar
                    if (chkDefault.Checked)
                    {
                        // A default cannot be unset here; it loses its flag only when Save makes
                        // another calendar the default.
                        chkDefault.Enabled = false;
                    }

                    //If we did not find the view return an error
                    if (!itemFound)
                    {
                        // When no item is found the controls keep their empty or initial values
                        // and a load failure message is shown.
                        ResultFailure = GlobalStrings.FailedToLoad;
                    }

                }

            }
        }

        /// <summary>
        /// Populates the resource dropdown
        /// </summary>
        private void PopulateResourceDropDown()
        {
            if (IsEditMode)
            {
                // The first id part is the type, used below as the dropdown value.
                string type = Request.QueryString["id"].Split('|')[0];

                ResourceDropDown.Items.Add(GlobalStrings.Calendar);
                ResourceDropDown.Items.Add(GlobalStrings.Tasks);
                ResourceDropDown.Items.Add(GlobalStrings.Room);
                // Selecting by value happens only when the type part of the id matches one of the
                // three localised item texts.
                if (ResourceDropDown.Items.FindByValue(type) != null)
                {
                    ResourceDropDown.SelectedValue = type;
                }
                // The type cannot be changed while editing.
                ResourceDropDown.Enabled = false;
            }
            else
            {
                // Creating offers only a calendar, preselected.
                ResourceDropDown.Items.Add(GlobalStrings.Calendar);
                ResourceDropDown.SelectedIndex = 0;
                ResourceDropDown.Enabled = true;
            }
        }

        /// <summary>
        /// Saves the view/settings. 
        /// </summary>
        private void Save()
        {
            // Reports whether the write step threw or, for shares, whether ConnectToShare reported
            // success.
            bool success = true;
            // Holds the view or connector whose default flag is now set or cleared; while it stays
            // null the default reconciliation below is skipped.
            object IsDefaultCalendarInfo = null;
            //If the view is selected
            if (IsEditMode)
            {
                //the ID is in the format of type|owner|uid
                var itemInfo = Request.QueryString["id"];
                // The id is parsed the same way as on load, so the same item is found again.
                var itemType = itemInfo.Split('|')[0];
                var owner = itemInfo.Split('|')[1];
                var itemID = itemInfo.Split('|')[2];

                bool thisIsRoomItem = itemType.EqualsInvariant(frmCalendarSettings.CalendarViewTypes.Room.ToString()) || itemType.EqualsInvariant("Room");


                // Routes by the same rule as on load, so save writes to the store the values were
                // read from.
                if (owner == Global.CurrentUser.UserName | thisIsRoomItem)
                {
                    UserMailSettingsData userMailSettings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    CalendarTaskViewSettings view = userMailSettings.CalendarSettings.ViewSettings.FirstOrDefault(p => p.UID == itemID);
                    if (view != null)
                    {
                        // Recorded whenever the flag changes in either direction, not only when it
                        // is switched on.
                        if (view.IsDefault2 != chkDefault.Checked)
                        {
                            IsDefaultCalendarInfo = view;
                        }

                        // The changes are made on the loaded settings object, which is then
                        // written back whole.
                        view.CalendarViewColor = cpColor.Color;
                        view.FriendlyName = txtName.Text;
                        view.IsDefault2 = chkDefault.Checked;

                        try
                        {
                            RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettings);
                        }
                        catch
                        {
                            success = false;
                        }
                    }

                }

                else
                {

                    ShareConnectorData connector = RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).FirstOrDefault(p => p.OwnerUsername == owner && p.ItemID == itemID);
                    if (connector != null)
                    {
                        if (connector.IsDefault2 != chkDefault.Checked)
                        {
                            IsDefaultCalendarInfo = connector;
                        }

                        connector.CalendarColor = cpColor.Color;
                        connector.FriendlyName = txtName.Text;
                        connector.IsDefault2 = chkDefault.Checked;

                        try
                        {
                            // Saving a share reconnects it with the updated connector; the call's
                            // boolean becomes the result.
                            success = RemoteWrapper.ConnectToShare(Global.CurrentUser, connector);
                        }
                        catch
                        {
                            success = false;
                        }

                    }



                }

            }
            //if the view is not selected
            else
            {
                try
                {
                    // The "n" format gives 32 hex digits with no hyphens, used as both the
                    // calendar id and the view uid.
                    string id = Guid.NewGuid().ToString("n");
                    // Calendar data for the fresh id is fetched, stamped with that id and written
                    // back before any view refers to it.
                    CalendarData calendarData = RemoteWrapper.GetCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, id);
                    calendarData.UniqueID = id;
                    RemoteWrapper.UpdateCalendarEvents(Global.CurrentUser, Global.CurrentUser.Domain, Global.CurrentUser.UserName, id, calendarData);

                    // This read comes from UserCache rather than RemoteWrapper; the new view is
                    // appended and the whole settings object is saved.
                    UserMailSettingsData userMailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                    CalendarTaskViewSettings view = new CalendarTaskViewSettings()
                    {
                        Type = ShareType.Calendar,
                        UID = id,
                        FriendlyName = txtName.Text,
                        CalendarViewColor = cpColor.Color,
                        ShowInCalendar = true,
                        IsDefault = false,
                        IsDefault2 = chkDefault.Checked,
                    };
                    userMailSettings.CalendarSettings.ViewSettings.Add(view);
                    RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettings);

                    // A new calendar starts reconciliation only when it is created as the default.
                    if (chkDefault.Checked)
                    {
                        IsDefaultCalendarInfo = view;
                    }

                }
                catch (Exception)
                {
                    success = false;
                }

            }

            if (IsDefaultCalendarInfo != null)
            {
                // Exactly one of these casts gives a value, which tells the loops below which kind
                // of item keeps its flag.
                CalendarTaskViewSettings IsDefaultCalendarSettingsInfo = IsDefaultCalendarInfo as CalendarTaskViewSettings;
                ShareConnectorData IsDefaultSharedCalendarInfo = IsDefaultCalendarInfo as ShareConnectorData;

                UserMailSettingsData userMailSettings = UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);
                // Every own calendar view except the new default has its flag cleared; if the
                // default is a share, all of them are cleared.
                foreach (CalendarTaskViewSettings setting in userMailSettings.CalendarSettings.ViewSettings.Where(p => p.Type == ShareType.Calendar))
                {
                    if (IsDefaultCalendarSettingsInfo == null || IsDefaultCalendarSettingsInfo.UID != setting.UID)
                    {
                        setting.IsDefault2 = false;
                    }
                }
                // Written back even if no own calendar view had its flag changed.
                RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, userMailSettings);

                // Only shared calendar connectors that still carry the flag are cleared and
                // reconnected one by one, matched by item id alone.
                foreach (ShareConnectorData shareConnector in RemoteWrapper.GetUsersShareConnectors(Global.CurrentUser).Where(p => p.ShareType == SharingItem.Calendar))
                {
                    if (IsDefaultSharedCalendarInfo == null || IsDefaultSharedCalendarInfo.ItemID != shareConnector.ItemID)
                    {
                        if (shareConnector.IsDefault2)
                        {
                            shareConnector.IsDefault2 = false;
                            RemoteWrapper.ConnectToShare(Global.CurrentUser, shareConnector);
                        }
                    }
                }
            }

            if (!success)
            {
                // Only the save step's outcome counts here; the reconciliation calls above are not
                // checked.
                ResultFailure = GlobalStrings.FailedToSaveSettings;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            //If custom fields fail validation do not save the item
            if (!ValidateSettings())
            {
                // When ValidateSettings fails, nothing is saved and the close script is not
                // registered, so the popup stays open.
                return;
            }

            // Save runs before the close script is registered; a failure message it sets does not
            // stop the popup from closing.
            Save();

            //Close the window
            ScriptManager.RegisterStartupScript(this, GetType(), "closewindow", @"ClosePopup();", true);
        }

        #endregion

        #endregion

    }
}
