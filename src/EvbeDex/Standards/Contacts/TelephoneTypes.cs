namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// vCard TEL types; AddType writes each as its upper-case name (Preferred as PREF).
    /// </summary>
    public enum TelephoneTypes
    {
        Home,
        Work,
        Voice,
        Fax,
        Cell,
        Pager,
        Preferred,
        IPPhone,
        Message,
        Video
    }
}
