namespace EvbeDex.HyperControls
{
    /// <summary>
    /// An e-mail address or list of addresses, as the field holds it.
    /// </summary>
    public class HGEmailColumn : HGDataColumn
    {
        public HGEmailColumn(string DataField, string HeaderText) : base(DataField, HeaderText)
        {
            DashOnEmpty = true;
        }
    }
}
