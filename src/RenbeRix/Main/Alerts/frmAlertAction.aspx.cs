using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using EvbeDex.Events;


namespace RenbeRix.Main.Alerts
{
    public class frmAlertAction : CustomPage
    {
        #region Local Variables
        private bool domainLevel = false;
        private bool systemLevel = false;
        private EventHook editHook = null;
        private Event editEvent = null;
        private EventAction editAction = null;   
        private bool editMode = false;         
        private bool eventTypeChanged = false; 
        private string prefix = "";
        #endregion

        #region Controls
        protected EvbeDex.Web.Controls.ButtonBarIcon btnCancel;
        protected EvbeDex.Web.Controls.ButtonBarIcon btnSave;
        protected EvbeDex.HyperControls.SettingsContainer ActionsTable;
        protected EvbeDex.HyperControls.DropDownSetting ddAction;
        protected EvbeDex.HyperControls.DropDownSetting ddlFrequency;
        #endregion


        #region Custom Control events
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Add event handlers to the controls
            ddAction.SelectedIndexChanged += new EventHandler(ddAction_SelectedIndexChanged);
            btnSave.Click += new EventHandler(btnSave_Click);
        }


        private void btnSave_Click(object sender, EventArgs e)
        {
            // Update the data using our data object
            RemoteWrapper.RemoveEventHook(Global.CurrentUser, editHook.Guid);

            // Get our actions
            List<EventAction> actions = editHook.GetActionsClone();
            
            // Remove the action. If we're in edit mode, we'll create a new one later on.
            if (editMode) actions.Remove(this.editAction);

            foreach (EventAction a in this.editEvent.PossibleActions)
            {
                if (a.Key == ddAction.SelectedValue)
                {
                    // Create a new action object
                    EventAction action = new EventAction(a.Key, a.ResourceID, 20);
                    action.Constrained = true;
                    action.ConstraintKey = a.ConstraintKey;
                    try
                    {
                        // The dropdown value is minutes, e.g. "120" becomes a two hour TimeSpan.
                        // If it cannot be parsed, five minutes is used.
                        action.ConstraintFrequency = new TimeSpan(0, int.Parse(ddlFrequency.SelectedValue), 0);
                    }
                    catch { action.ConstraintFrequency = new TimeSpan(0, 5, 0); }

                    // Add the inputs and populate the values
                    foreach (ActionInput i in a.Inputs)
                    {
                        // Hidden inputs are never rendered as fields, so their value is always
                        // recomputed from the prefill key at save time, not read from the form.
                        if (i.Hidden)
                        {
                            action.Inputs.Add(new ActionInput(i.DescriptionResourceId, i.Key, EventHelper.GetPrefillValue(i.PrefillKey, this.editEvent, domainLevel, systemLevel, null) as string, true));                            
                        }
                        else
                        {
                            // Visible inputs are read straight from the posted form under the same
                            // prefix + "input_" + key name the builders gave them.
                            action.Inputs.Add(new ActionInput(i.DescriptionResourceId, i.Key, this.Request.Form[prefix + "input_" + i.Key]));
                        }
                    }
                    
                    // Add the action to our list
                    actions.Add(action);
                    // Only the first possible action matching the selected key is added.
                    break;
                }
            }

            // Set the new actions list on the hook
            editHook.SetActions(actions);

            // Save the hook
            RemoteWrapper.AddEventHook(Global.CurrentUser, editHook);

            // Close the popup
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "closepopup", "ClosePopup();", true);            
        }


        /// <summary>
        /// When the action dropdown changes, we need to create the controls for the new action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ddAction_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Set our flag so we don't get values from forms that don't exist anymore
            eventTypeChanged = true;            

            // Loop through the possible actions we have
            foreach (EventAction a in editEvent.PossibleActions)
            {
                // Find the currently selected one
                if (a.Key == ddAction.SelectedValue)
                {
                    // Create the actions table for the event
                    CreateActionsTable(a);
                }
            }
        }
        #endregion


        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = GlobalStrings.Action;            

            // Set our flags from a Query
            SetFlagsFromQuery();

            // Do this on a first load only
            if (!this.IsPostBack)
            {
                // Clear
                ddAction.Items.Clear();

                // Fill in the action options
                foreach (EventAction a in editEvent.PossibleActions)
                {
                    // Only actions the current level may use are offered, so the selected key
                    // always passes HasRequirements.
                    if (HasRequirements(a.Requires))
                        ddAction.Items.Add(new ListItem(this.GlobalString(a.ResourceID), a.Key));
                }
                if (editMode) ddAction.SelectedValue = editAction.Key;

                // Set our flag so we know we need to show defaults
                eventTypeChanged = true;

                // Fill in the frequency options
                ddlFrequency.Items.Clear();
                // Each option is offered only if it is at least the event's MinFrequency; with
                // MinFrequency 10, the first option is 15 minutes.
                if (editEvent.MinFrequency <= 0)
                    ddlFrequency.Items.Add(new ListItem(GlobalStrings.None, "0"));
                if (editEvent.MinFrequency <= 1)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, 1), "1"));
                if (editEvent.MinFrequency <= 2)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, 2), "2"));
                if (editEvent.MinFrequency <= 5)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, 5), "5"));
                if (editEvent.MinFrequency <= 15)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, 15), "15"));
                if (editEvent.MinFrequency <= 30)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, 30), "30"));
                if (editEvent.MinFrequency <= 60)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.MinutesFormatString, 60), "60"));
                if (editEvent.MinFrequency <= 2 * 60)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.HoursFormatString, 2), "120"));
                if (editEvent.MinFrequency <= 5 * 60)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.HoursFormatString, 5), "300"));
                if (editEvent.MinFrequency <= 12 * 60)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.HoursFormatString, 12), "720"));
                if (editEvent.MinFrequency <= 24 * 60)
                    ddlFrequency.Items.Add(new ListItem(string.Format(GlobalStrings.HoursFormatString, 24), "1440"));
                if (editMode)
                {
                    // The stored frequency is turned back into whole minutes to match an option
                    // value, e.g. 30 minutes selects "30".
                    ddlFrequency.SelectedValue = ((int)editAction.ConstraintFrequency.TotalMinutes).ToString();
                }
                else
                {
                    // DefaultFrequency is matched against the option values, so it needs to be one
                    // of the minute counts offered above.
                    ddlFrequency.SelectedValue = editEvent.DefaultFrequency.ToString();
                }


                // Create the actions table.  It's going to create the selected one 
                IEnumerable<EventAction> actions = from a in editEvent.PossibleActions where a.Key == ddAction.SelectedValue select a;
                // Controls are built only on the first load here; on a postback they are created
                // by ddAction_SelectedIndexChanged instead.
                foreach (EventAction a in actions)
                {
                    CreateActionsTable(a);
                }
            }
        }
        #endregion

        #region Control Building
        /// <summary>
        /// Gets the existing text value for a control
        /// </summary>
        /// <param name="hook"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetExistingTextValue(EventHook hook, string key)
        {
            if (hook != null)
            {
                // Loop through every action
                foreach (EventAction a in hook.GetActionsClone())
                {
                    // Must match the specified action
                    if (a.Guid == this.Request.QueryString["actionGuid"])
                    {
                        // Loop through the inputs to this action
                        foreach (ActionInput i in a.Inputs.Where(i => string.Compare(i.Key, key, true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                        {
                            return i.Value;
                        }
                    }
                }
            }
            return "";
        }

        
        private TextBox BuildTextBox(string ID, string prefillkey, string existing, ConditionInputType type, Event e, List<EventCondition> conditions)
        {
            // Create the textbox and give it an ID
            TextBox tb = new TextBox();
            tb.ID = ID;

            // Get the value if we have one in the form
            string text = this.Request.Form[prefix + ID];
            // Value priority: posted text if the action was not just switched, then the stored
            // value on first load, then a prefill when the action was switched, else empty.
            if (!this.eventTypeChanged && !string.IsNullOrEmpty(text))
            {
                // We don't want to show the prefilled value if we changed
                // the event type
                tb.Text = text;
            }
            else if (!this.IsPostBack && !string.IsNullOrEmpty(existing))
            {
                tb.Text = existing;
            }
            else if (this.eventTypeChanged && !string.IsNullOrEmpty(prefillkey))
            {
                // Get the conditions that don't have requirements
                List<EventCondition> preReqConditions = new List<EventCondition>();
                // Despite the name, the list holds the conditions that fail HasRequirements at
                // this level; it is passed to GetPrefillValue with the prefill key.
                foreach (EventCondition c in conditions)
                    if (!this.HasRequirements(c.Requirements))
                        preReqConditions.Add(c);

                tb.Text = EventHelper.GetPrefillValue(prefillkey, e, domainLevel, systemLevel, preReqConditions) as string;
            }
            else
            {
                tb.Text = "";
            }

            // Set the size of the textbox based off of the type of input control
            if (type == ConditionInputType.Textbox)
                tb.Columns = 50;
            // A multiline box is 50 columns by 4 rows; a plain Textbox gets 50 columns, any other
            // type keeps the defaults.
            if (type == ConditionInputType.MultilineTextbox)
            {
                tb.TextMode = TextBoxMode.MultiLine;
                tb.Columns = 50;
                tb.Rows = 4;
            }

            return tb;
        }

        private DropDownList BuildDropDownList(string ID, string prefillKey, string existing, Event e)
        {
            DropDownList dd = new DropDownList();

            // Fill in the options
            if (this.eventTypeChanged && !string.IsNullOrEmpty(prefillKey))
            {
                // Get the items
                Dictionary<string, string> ret = (EventHelper.GetPrefillValue(prefillKey, e, domainLevel, systemLevel, null) as Dictionary<string, string>);
                // Options are filled only when the action was switched or on first load; the
                // result is assumed to be a dictionary of label to value.
                foreach (string s in ret.Keys)
                {
                    // Translate any possible resource strings
                    string value = s;
                    // This one key names a resource string and is translated; other keys are shown
                    // as given.
                    if (s.EqualsInvariant("@defaultnotifprofile"))
                        value = this.GlobalString(value);

                    // Add the listitem for them
                    dd.Items.Add(new ListItem(value, ret[s]));
                }
            }


            // Get the selected one

            // If we have it in the form, we'll use that
            if (!this.eventTypeChanged && !string.IsNullOrEmpty(this.Request.Form[prefix + ID]))
            {
                // Posted value wins on a postback that did not change the action, so the user's
                // choice survives the round trip.
                dd.SelectedValue = this.Request.Form[prefix + ID];
            }
            // Otherwise if we're not in a postback situation, this must be the first load.  See if there's a value for it
            else if (!this.IsPostBack && !string.IsNullOrEmpty(existing))
            {
                dd.SelectedValue = existing;
            }
            

            // Set the ID of the dropdown
            dd.ID = ID;

            return dd;
        }

        /// <summary>
        /// Builds the form inputs
        /// </summary>
        /// <param name="parent"></param>
        private void BuildInputControls(Control parent, ActionInput i, Event e, List<EventCondition> conditions)
        {
            string existingText = GetExistingTextValue(this.editHook, i.Key);

            // Build the textboxes
            switch (i.InputType)
            {
                default:
                    // Every type other than DropDownList becomes a textbox; BuildTextBox sizes it
                    // by type.
                    parent.Controls.Add(BuildTextBox("input_" + i.Key, i.PrefillKey, existingText, i.InputType, e, conditions));
                    break;
                case ConditionInputType.DropDownList:
                    // Generate our dropdown
                    parent.Controls.Add(new Literal { Text = "<div class='casing'>" });
                    parent.Controls.Add(BuildDropDownList("input_" + i.Key, i.PrefillKey, existingText, e));
                    parent.Controls.Add(new Literal { Text = "</div>" });
                    break;
            }
        }


        /// <summary>
        /// Whether or not a hook has the system or domain requirements met
        /// </summary>
        /// <param name="reqs"></param>
        /// <returns></returns>
        private bool HasRequirements(EventRequirements reqs)
        {
            // Domain requirements are also met at system level; NoSystem and SystemOnly depend
            // only on systemLevel, and Enterprise on the enterprise feature.
            if ((reqs & EventRequirements.Domain) > 0 && !domainLevel && !systemLevel)
                return false;
            if ((reqs & EventRequirements.NoSystem) > 0 && systemLevel)
                return false;
            if ((reqs & EventRequirements.SystemOnly) > 0 && !systemLevel)
                return false;
            if ((reqs & EventRequirements.Enterprise) > 0 && !CustomMailPage.HasEnterpriseFunctionality)
                return false;

            return true;
        }

        /// <summary>
        /// Given an action, this will create a table of precreated controls
        /// </summary>
        /// <param name="a"></param>
        private void CreateActionsTable(EventAction a)
        {
            // If the action doesn't have the correct requirements, don't do anything
            if (!HasRequirements(a.Requires))
                return;

            // Create a hint as to what variables the event in how plain text 
            string variablesString = "";
            // AddRecipientAction shows its own fixed variable hint instead of the event's
            // conditions and arguments.
            if (a.Key.EqualsAnyInvariant("AddRecipientAction"))
            {
                variablesString += this.GlobalString("@EventAddRecipientVariables");
            }
            else
            {
                foreach (EventCondition c in editEvent.Conditions)
                {
                    if (HasRequirements(c.Requirements))
                        variablesString += string.Format("{1} -- #{0}#<br />", c.Key, this.GlobalString(c.DescriptionResourceId));
                }
                foreach (EventArgument arg in editEvent.Arguments)
                {
                    variablesString += string.Format("{1} -- #{0}#<br />", arg.Key, this.GlobalString(arg.DescriptionResourceId));
                }
            }


            // Create the table of inputs
            foreach (ActionInput i in a.Inputs)
            {
                // Hidden inputs get no row; their values are filled at save time.
                if (i.Hidden) continue;

                System.Web.UI.WebControls.TableRow tr = new System.Web.UI.WebControls.TableRow();

                System.Web.UI.WebControls.TableCell tc = new System.Web.UI.WebControls.TableCell();
                tc.Text = this.GlobalString(i.DescriptionResourceId);
                tr.Cells.Add(tc);

                tc = new System.Web.UI.WebControls.TableCell();
                BuildInputControls(tc, i, editEvent, editEvent.Conditions);
                tr.Cells.Add(tc);

                ActionsTable.Rows.Add(tr);
            }

            // Create the final row that shows the available variables
            System.Web.UI.WebControls.TableRow tr1 = new TableRow();

            TableCell tc1 = new System.Web.UI.WebControls.TableCell();
            tc1.Text = GlobalStrings.Variables;
            tr1.Cells.Add(tc1);

            tc1 = new System.Web.UI.WebControls.TableCell();
            tc1.Text = variablesString;
            tr1.Cells.Add(tc1);
            // The variables row is always added last, even when the action has no visible inputs.
            ActionsTable.Rows.Add(tr1);
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Gets an event hook
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        private EventHook GetEventHookByGuid(string guid)
        {
            return RemoteWrapper.GetEventHookByGuid(Global.CurrentUser, guid);
        }

        /// <summary>
        /// Gets an Event By it's int position in the array of possible events.
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private Event GetEventByEventNum(int num)
        {
            return RemoteWrapper.GetEventList(Global.CurrentUser)[num];
        }

        /// <summary>
        /// Uses the Query string to setup if we're letting the user create a hook at a domain level,
        /// system level, or if we're in editmode.
        /// </summary>
        private void SetFlagsFromQuery()
        {
            // Setup our control prefix
            this.prefix = this.ddAction.UniqueID.Substring(0, this.ddAction.UniqueID.IndexOf(ddAction.ID));
            
            // Set our flags
            domainLevel = (this.Request.QueryString["level"] == "domain" && Global.CurrentUser.SecurityFlags.IsDomainAdmin);
            // System level needs both the query value and a signed-in admin; domain level likewise
            // needs the domain admin flag, so a query string alone grants neither.
            systemLevel = (this.Request.QueryString["level"] == "system" && Global.CurrentAdmin != null);

            // Go back if we don't have an eventGuid
            string eventGuid = this.Request.QueryString["eventGuid"];
            if (eventGuid == null)
            {
                // Without an eventGuid there is no hook to edit; the page returns to the alert
                // list instead of building anything.
                this.Response.Redirect("frmAlerts.aspx");
                return;
            }

            // We had an eventGuid, retreive the hook
            editHook = GetEventHookByGuid(eventGuid);
            // The hook's EventGuid is used as an index into the event list, so it must be a valid
            // position in that list.
            editEvent = GetEventByEventNum(editHook.EventGuid);

            // See if we're in edit mode
            string actionGuid = this.Request.QueryString["actionGuid"];
            if (actionGuid != null)
            {
                // Loop through all the actions until we find our actionGuid
                foreach (EventAction action in editHook.GetActionsClone())
                {
                    // Edit mode requires the actionGuid to match one of the hook's actions; if
                    // none matches, editAction stays null and the page redirects.
                    if (action.Guid == actionGuid)
                    {
                        editAction = action;
                    }
                }

                // The action guid was invalid, redirect back
                if (editAction == null)
                {
                    this.Response.Redirect("frmAlerts.aspx");
                    return;
                }

                // Set the edit mode flag to true
                editMode = true;
            }
        }
        #endregion
    }
}
