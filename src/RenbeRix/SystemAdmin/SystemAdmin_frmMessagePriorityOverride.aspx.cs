/*
 * Backs the popup that adds or edits a sender priority override, a sender address paired with a
 * priority from 1 to 10 and a description. The mode is fixed from the "edit" query-string value:
 * without it the page adds a new override, with it the page loads that override through the remote
 * wrapper and edits it. The first load fills the form, and Save validates, sends an add or an
 * update, then asks the browser to close the popup.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using EvbeDex.Web.Controls;
using EvbeDex.HyperControls;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.SystemAdmin
{
    public class frmMessagePriorityOverride : HelperClasses.CustomPage
    {
        private string _editAddress;
        private PriorityOverride _editPriorityOverride;

        protected ButtonBarIcon btnCancel;
        protected ButtonBarIcon btnSave;


        protected TextSetting txtAddress;
        protected DropDownSetting lstPriority;
        protected TextSetting txtDescription;

        #region Properties
        /// <summary>
        /// Holds -1 until first read, then 0 for add mode or 1 for edit mode.
        /// </summary>
        private int mode = -1;

        /// <summary>
        /// Whichever of this and IsEditMode is read first fixes the mode for the rest of the
        /// request.
        /// </summary>
        private bool IsAddMode
        {
            get
            {
                if (mode == -1)
                {
                    mode = (EditAddress == null) ? 0 : 1;
                }

                return (mode == 0);
            }
        }

        private bool IsEditMode
        {
            get
            {
                if (mode == -1)
                {
                    mode = (EditAddress == null) ? 0 : 1;
                }

                return (mode == 1);
            }
        }

        /// <summary>
        /// Read from the query string on first access and kept for the request; when the "edit" key
        /// is absent it stays null and the page is in add mode.
        /// </summary>
        private string EditAddress 
        {
            get
            {
                if (_editAddress == null)
                    _editAddress = Request.QueryString["edit"];
                return _editAddress;
            }
        }

        /// <summary>
        /// Fetched from the remote service on first access and cached in the field, so SetFields
        /// and btnSave_Click each read it at most once per request.
        /// </summary>
        private PriorityOverride EditPriorityOverride
        {
            get
            {
                if (_editPriorityOverride == null)
                    _editPriorityOverride = HelperClasses.RemoteWrapper.GetPriorityOverride(Global.CurrentUser, EditAddress);
                return _editPriorityOverride;
            }
        }
        #endregion

        #region Initialize
        protected override void OnInit(EventArgs e)
        {
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.Load += new EventHandler(this.Page_Load);
            base.OnInit(e);
        }

        /// <summary>
        /// Filling the fields on a postback would add the ten priority items again and overwrite
        /// what the user chose or typed with the stored or default values.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Title = HelperClasses.GlobalStrings.SenderPriorityOverrides;
            if (!IsPostBack)
            {
                SetFields();
            }
        }
        #endregion

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (!ValidateSettings())
                return;

            // Add mode takes the address from the text box; edit mode reuses the stored address,
            // because SetFields locks the address box in that mode.
            if (IsAddMode)
            {
                HelperClasses.RemoteWrapper.AddPriorityOverride(Global.CurrentUser, new PriorityOverride
                {
                    Address = txtAddress.Text,
                    Priority = int.Parse(lstPriority.SelectedValue),
                    Description = txtDescription.Text
                });
            }
            else
            {
                HelperClasses.RemoteWrapper.UpdatePriorityOverride(Global.CurrentUser, new PriorityOverride
                {
                    Address = EditPriorityOverride.Address,
                    Priority = int.Parse(lstPriority.SelectedValue),
                    Description = txtDescription.Text
                });
            }
            // The popup is closed only after a successful add or update; a failed validation
            // returns earlier and leaves it open.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "closewindow", "ClosePopup();", true);
        }



        /// <summary>
        /// Item text and value are the same digit string, listed from 10 down to 1, so int.Parse in
        /// btnSave_Click always gets a number from 1 to 10.
        /// </summary>
        private void SetFields()
        {
            lstPriority.Items.Add("10", "10");
            lstPriority.Items.Add("9", "9");
            lstPriority.Items.Add("8", "8");
            lstPriority.Items.Add("7", "7");
            lstPriority.Items.Add("6", "6");
            lstPriority.Items.Add("5", "5");
            lstPriority.Items.Add("4", "4");
            lstPriority.Items.Add("3", "3");
            lstPriority.Items.Add("2", "2");
            lstPriority.Items.Add("1", "1");

            if (IsEditMode)
            {
                // The stored priority is matched against the item values as a string, for example
                // a priority of 7 selects the item "7".
                lstPriority.SelectedValue = EditPriorityOverride.Priority.ToString();
                txtDescription.Text = EditPriorityOverride.Description;
                txtAddress.Text = EditPriorityOverride.Address;
                txtAddress.ReadOnly = true;
            }
            else
            {
                // New overrides start at the middle priority.
                lstPriority.SelectedValue = "5";
            }
        }


    }
}
