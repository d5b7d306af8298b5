namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// vCard EMAIL types; AddType writes each as its upper-case name.
    /// </summary>
    public enum EmailTypes
    {
        Internet,
        Home,
        Work,
        Preferred,
        X400
    }
}
