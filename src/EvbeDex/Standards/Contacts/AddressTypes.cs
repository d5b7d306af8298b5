namespace EvbeDex.Standards.Contacts
{
    /// <summary>
    /// vCard ADR types; AddType writes each as its upper-case name (Preferred as PREF).
    /// </summary>
    public enum AddressTypes
    {
        Home,
        Work,
        Postal,
        Parcel,
        Domestic,
        International,
        Preferred
    }
}
