namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// Gives the kind of the signed-in user ("User", "Admin") whose navigation applies.
    /// </summary>
    public delegate string GetUserTypeDelegate();
}
