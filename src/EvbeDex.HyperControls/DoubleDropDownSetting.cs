/*
 * Places two drop-down lists side by side in the setting column, with a localized separator
 * between them. Each list's items and selection are exposed through pass-through properties
 * suffixed 1 and 2. Focus goes to the first list. Client validation targets that list without
 * adding any checks, and server validation returns true on both of its paths.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
	/// <summary>
    /// Setting with two dropdown lists allowing users to pick two values.  Used most often for selecting units and size.
	/// </summary>
    public class DoubleDropDownSetting : BaseSetting
	{
        public DropDownList DropDownList1 = new DropDownList();
        public DropDownList DropDownList2 = new DropDownList();

		public DoubleDropDownSetting() : base()
		{
		}


        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public string SeperatorResourceID { get; set; }
        
        /// <summary>
        /// Items1 and Items2 return the lists' own collections, so items added through them go
        /// straight into the drop-downs.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public ListItemCollection Items1
        {
            get { return DropDownList1.Items; }
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public ListItemCollection Items2
        {
            get { return DropDownList2.Items; }
        }


        /// <summary>
        /// The selected value, item and index properties read and write the lists directly and hold
        /// no state of their own.
        /// </summary>
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public string SelectedValue1
        {
            get { return DropDownList1.SelectedValue; }
            set { DropDownList1.SelectedValue = value; }
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public string SelectedValue2
        {
            get { return DropDownList2.SelectedValue; }
            set { DropDownList2.SelectedValue = value; }
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public ListItem SelectedItem1
        {
            get { return DropDownList1.SelectedItem; }
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public ListItem SelectedItem2
        {
            get { return DropDownList2.SelectedItem; }
        }

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public int SelectedIndex1
        {
            get { return DropDownList1.SelectedIndex; }
            set { DropDownList1.SelectedIndex = value; }
        }
    

        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        public int SelectedIndex2
        {
            get { return DropDownList2.SelectedIndex; }
            set { DropDownList2.SelectedIndex = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            // With ID "Size" the lists become "Size_SettingDropDown1" and "Size_SettingDropDown2".
            // The separator gets a space on each side, so a resource reading "by" gives " by "
            // between them.
            DropDownList1.ID = ID + "_SettingDropDown1";
            colSetting.Controls.Add(DropDownList1);
            colSetting.Controls.Add(new LiteralControl(" " + GlobalString(SeperatorResourceID) + " "));
            DropDownList2.ID = ID + "_SettingDropDown2";
            colSetting.Controls.Add(DropDownList2);
        }

        public override void Focus()
        {
	        base.Focus();
            // This is requested after base.Focus, so the first list is the last control asked for
            // focus.
            DropDownList1.Focus();
        }

        public override bool Validate(string validationGroup, out string reason)
        {
            reason = string.Empty;

            if (!Visible || ReadOnly || !IsInValidationGroup(validationGroup))
                return true;

            return true;
        }
        
        protected override void RegisterClientModules(ValidationSettings settings)
        {
            // Only the target control is set; no validation methods or parameters are registered.
            settings.vcID = DropDownList1.ClientID;
        }
    }
}
