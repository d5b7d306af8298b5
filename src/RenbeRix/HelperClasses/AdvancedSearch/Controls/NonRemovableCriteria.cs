namespace RenbeRix.HelperClasses.AdvancedSearch.Controls
{
    /// <summary>
    ///     Represents a search criteria control that is displayed by default and can not be removed
    /// </summary>
    public class NonRemovableCriteria : SearchCriteriaBase
    {
        /// <summary>
        /// Gets or sets the value that is represented by the control
        /// </summary>
        public override string Value { get { return TextBox.Text; } set { TextBox.Text = value; } }
    }
}
