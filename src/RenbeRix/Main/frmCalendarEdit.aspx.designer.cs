namespace RenbeRix.Main
{
    public partial class frmCalendarEdit
    {
        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnCancel;

        protected global::EvbeDex.Web.Controls.ButtonBarIcon btnSave;

        protected global::System.Web.UI.UpdatePanel UpdatePanel1;

        protected global::EvbeDex.Web.Controls.WarningMessage WarningMessage;

        protected global::EvbeDex.HyperControls.SettingsContainer SettingsContainer1;

        protected global::EvbeDex.HyperControls.DropDownSetting ResourceDropDown;

        protected global::EvbeDex.HyperControls.TextSetting txtName;

        protected global::EvbeDex.Web.WebControls.ColorPickerSetting cpColor;

        protected global::EvbeDex.HyperControls.CheckBoxSetting chkDefault;
    }
}
