/*
 * Wraps an ASP.NET DropDownList together with a Label that is shown in read-only mode. Most
 * properties and the SelectedIndexChanged event pass straight through to the list. The
 * SelectedValue setter also keeps the label's text in step. Validate enforces RequiresValue on the
 * server, and RegisterClientModules registers vmNotBlank for the client. Render shows either the
 * list or the label, depending on ReadOnly.
 */
using System;
using System.ComponentModel;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace EvbeDex.HyperControls.HyperValidatedControls
{
    /// <summary>
    /// Renders a drop down list and behaves just like the asp.net drop down list control
    /// </summary>
    public class ValidatedDropDown : ValidatedControlBase
    {
        /// <summary>
        /// The WebControls drop down list in this instance
        /// </summary>
        public DropDownList DropDownList = new DropDownList();
        
        /// <summary>
        /// Label to display for readonly mode
        /// </summary>
        public Label LabelForReadOnlyMode = new Label();
        #region Events
        
        /// <summary>
        /// Handlers are attached to the inner DropDownList itself, so the event's sender is that
        /// list, not this wrapper.
        /// </summary>
        public event EventHandler SelectedIndexChanged
        {
            add { DropDownList.SelectedIndexChanged += value; }
            remove { DropDownList.SelectedIndexChanged -= value; }
        }
        #endregion

        #region Properties
        
        [DefaultValue(false)]
        [Category("Behavior")]
        [Bindable(true)]
        public bool RequiresValue { get; set; }

        [Category("Behavior")]
        [DefaultValue(false)]
        [Bindable(true)]
        public bool AutoPostBack
        {
            get { return DropDownList.AutoPostBack; }
            set { DropDownList.AutoPostBack = value; }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public ListItemCollection Items
        {
            get { return DropDownList.Items; }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public string SelectedValue
        {
            get { return DropDownList.SelectedValue; }
            set
            {
                // After the list's value is set, the label mirrors the matching item's display
                // text. For example, setting "3" when item "3" has text "Three" gives the label
                // "Three". If no item is selected, the label shows the raw value.
                DropDownList.SelectedValue = value;
                if (DropDownList.SelectedItem != null)
                    LabelForReadOnlyMode.Text = DropDownList.SelectedItem.Text;
                else
                    LabelForReadOnlyMode.Text = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public ListItem SelectedItem
        {
            get { return DropDownList.SelectedItem; }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public int SelectedIndex
        {
            get { return DropDownList.SelectedIndex; }
            // The index setter does not update LabelForReadOnlyMode, unlike the SelectedValue
            // setter.
            set { DropDownList.SelectedIndex = value; }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        public int? SelectedValueInt
        {
            get
            {
                int retVal;
                // The selected value "12" gives 12, while an empty or non-numeric value gives
                // null.
                if (int.TryParse(SelectedValue, out retVal))
                    return retVal;
                else
                    return null;
            }
        }
        #endregion
        
        protected override void CreateControls()
        {
            base.CreateControls();

            //Initialize the control in the most plain way
            DropDownList.ID = this.ID + "_ddl";
            // The children go into this control's own Controls collection, and the IDs end in
            // "_ddl" and "_readonly".
            Controls.Add(DropDownList);

            LabelForReadOnlyMode.ID = this.ID + "_readonly";
            Controls.Add(LabelForReadOnlyMode);
        } 

        public override void Focus()
        {
            // Focus is delegated to DoFocus with the inner list as the target.
            DoFocus(DropDownList);
        }

        public override bool Validate(string validationGroup)
        {
            // Hidden controls, read-only controls and controls outside the requested group always
            // pass.
            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;
            else
            {
                // With RequiresValue set, an empty selected value fails. The literal value "-1"
                // also fails, as the next check shows.
                if (RequiresValue && DropDownList.SelectedValue.IsNullOrEmpty())
                    return false;
                if (RequiresValue  && DropDownList.SelectedValue == "-1")
                    return false;
                return true;
            }
        }
        
        protected override void Render(System.Web.UI.HtmlTextWriter output)
        {
            // Only one of the list or the label renders, so a read-only control shows plain text.
            DropDownList.Visible = !ReadOnly;
            LabelForReadOnlyMode.Visible = ReadOnly;
            base.Render(output);
        }

        protected override void RegisterClientModules(ValidationSettings settings)
        {
            settings.vcID = DropDownList.ClientID;
            // Only vmNotBlank is registered for the client, and only when RequiresValue is true.
            if (RequiresValue)
                settings.VMs.Add("vmNotBlank");
        }
    }
}
