using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Text setting with a check box after the text box.
    /// </summary>
    [ToolboxData("<{0}:TextCheckBoxSetting runat=\"server\" />")]
    public class TextCheckBoxSetting : TextSetting
    {
        public CheckBox CheckBox { get; private set; }

        public TextCheckBoxSetting()
        {
            CheckBox = new CheckBox();
        }

        [Bindable(true), Category("Behavior"), DefaultValue("")]
        public string CheckBoxResourceID { get; set; }

        [Bindable(true), Category("Appearance"), DefaultValue(false)]
        public bool Checked
        {
            get { return CheckBox.Checked; }
            set { CheckBox.Checked = value; }
        }

        protected override void CreateControls()
        {
            base.CreateControls();

            CheckBox.ID = ID + "_SettingCheck";
            if (CheckBoxResourceID.HasValue())
                CheckBox.Text = GlobalString(CheckBoxResourceID);
            colSetting.Controls.Add(CheckBox);
        }
    }
}
