namespace EvbeDex.ZallaLio.MailStore.DataSets
{
    /// <summary>
    /// The address book data set of a user directory (addressBook.xml); its tables are read from
    /// the file.
    /// </summary>
    [global::System.Serializable()]
    public class AddressBookDataSet : global::System.Data.DataSet
    {
    }
}
