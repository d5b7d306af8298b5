namespace EvbeDex.Events
{
    /// <summary>
    /// How the value of a condition or action input is entered.
    /// </summary>
    public enum ConditionInputType
    {
        Unconstrained = 0,
        ValidValues = 1,
        Text = 2,
        TextBox = 3,
        MultiLineText = 4,
        DropDownList = 5,
        Textbox = TextBox,
        MultilineTextbox = MultiLineText
    }
}
