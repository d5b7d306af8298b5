namespace RenbeRix.HelperClasses.Navigation
{
    /// <summary>
    /// Used for retrieving a user's type
    /// </summary>
    /// <returns>The user's type</returns>
    public delegate string GetUserTypeDelegate();

    /// <summary>
    /// Used to check requirements for an item
    /// </summary>
    public delegate bool CheckRequirementsDelegate(string[] requirements);
}
