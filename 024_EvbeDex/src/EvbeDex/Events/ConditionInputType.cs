namespace EvbeDex.Events
{
    /// <summary>
    /// How the value of a condition or action input is entered.
    /// </summary>
    public enum ConditionInputType
    {
        Unconstrained = 0,
        ValidValues = 1,
        Text = 2
    }
}
