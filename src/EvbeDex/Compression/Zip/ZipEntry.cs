namespace EvbeDex.Compression.Zip
{
    /// <summary>
    /// An entry of a zip file (SharpZipLib's ZipEntry).
    /// </summary>
    public class ZipEntry : ICSharpCode.SharpZipLib.Zip.ZipEntry
    {
        public ZipEntry(string name) : base(name)
        {
        }

        public ZipEntry(ICSharpCode.SharpZipLib.Zip.ZipEntry entry) : base(entry)
        {
        }
    }
}
