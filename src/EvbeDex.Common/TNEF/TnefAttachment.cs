namespace EvbeDex.Common.TNEF
{
    /// <summary>
    /// One file carried inside a winmail.dat (TNEF) part.
    /// </summary>
    public class TnefAttachment
    {
        /// <summary>
        /// The long file name when the sender gave one, else the short title ("" when none).
        /// </summary>
        public string FileName = "";

        public byte[] Data;

        /// <summary>
        /// True when the attachment has both a file name and its data (an embedded message or an
        /// OLE object has no file data).
        /// </summary>
        public bool IsValid
        {
            get { return Data != null && FileName.Length > 0; }
        }
    }
}
