/*
 * Wraps an ASP.NET CheckBoxList and a read-only Label inside a setting row supplied by
 * BaseSetting. CreateControls adds both children to colSetting, and Render then shows exactly one
 * of them, chosen by ReadOnly. Items and the repeat properties read and write the wrapped list
 * directly. RegisterClientModules points client-side validation at the list's client ID.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace EvbeDex.HyperControls
{
    [ToolboxData("<{0}:TextSetting runat=\"server\" />")]
    public class CheckBoxListSetting : BaseSetting
    {
        /// <summary>
        /// The wrapped checkbox control
        /// </summary>
        public CheckBoxList CheckBoxList = new CheckBoxList();
        
        /// <summary>
        /// The wrapped label for readonly mode
        /// </summary>
        public Label LabelForReadOnlyMode = new Label();

        #region Properties
        
        [DefaultValue("")]
        [Category("Appearance")]
        [Bindable(true)]
        public ListItemCollection Items
        {
            // There is no setter, and this returns the list's own collection, so items added here
            // go straight into the wrapped CheckBoxList.
            get { return CheckBoxList.Items; }
        }
        #endregion

        #region Style Properties
        
        [Category("Appearance")]
        [DefaultValue(1)]
        [Bindable(true)]
        public int RepeatColumns
        {
            get { return CheckBoxList.RepeatColumns; }
            set { CheckBoxList.RepeatColumns = value; }
        }
        
        [Category("Appearance")]
        [DefaultValue(RepeatLayout.Flow)]
        [Bindable(true)]
        public RepeatLayout RepeatLayout
        {
            get { return CheckBoxList.RepeatLayout; }
            set { CheckBoxList.RepeatLayout = value; }
        }

        [DefaultValue(System.Web.UI.WebControls.RepeatDirection.Vertical)]
        [Bindable(true)]
        [Category("Appearance")]
        public RepeatDirection RepeatDirection
        {
            get { return CheckBoxList.RepeatDirection; }
            set { CheckBoxList.RepeatDirection = value; }
        }
        #endregion

        /// <summary>
        /// The child IDs are built from this control's ID. For example, ID "Roles" gives
        /// "Roles_SettingCheckBox" and "Roles_ReadOnlyLabel".
        /// </summary>
        protected override void CreateControls()
        {
            base.CreateControls();

            //Initialize the control in the most plain way
            CheckBoxList.ID = this.ID + "_SettingCheckBox";
            // Both children are always added, and Render later decides which one is visible.
            colSetting.Controls.Add(CheckBoxList);

            LabelForReadOnlyMode.ID = this.ID + "_ReadOnlyLabel";
            colSetting.Controls.Add(LabelForReadOnlyMode);
        }

        public override void Focus()
        {
            base.Focus();
            CheckBoxList.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = String.Empty;
            if (Visible && !ReadOnly && IsInValidationGroup(validationGroup))
                return true;
            else
                return true;
        }

        /// <summary>
        /// Checks the child control and if it needs to use the checkboxstyle, it sets it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // The "CheckboxList" CSS class is set only for Table layout. With the default Flow
            // layout, CssClass keeps whatever value it already had.
            if (CheckBoxList.RepeatLayout == System.Web.UI.WebControls.RepeatLayout.Table)
                CheckBoxList.CssClass = "CheckboxList";

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter output)
        {
            // Visibility is decided at render time, so changes to ReadOnly take effect up to the
            // moment of rendering. A control with Visible false emits no markup.
            CheckBoxList.Visible = !this.ReadOnly;
            LabelForReadOnlyMode.Visible = this.ReadOnly;

            base.Render(output);
        }
        
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // Client validation attaches to the list's generated client ID, not to this wrapper's
            // ID.
            settings.vcID = CheckBoxList.ClientID;
        }
    }
}
