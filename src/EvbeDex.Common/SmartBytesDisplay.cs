namespace EvbeDex.Common
{
    /// <summary>
    /// Sizes shown in a chosen byte unit (the upload control's maximum file size label).
    /// </summary>
    public class SmartBytesDisplay
    {
        public enum ByteUnit
        {
            Bytes,
            KBytes,
            MBytes,
            GBytes
        }
    }
}
