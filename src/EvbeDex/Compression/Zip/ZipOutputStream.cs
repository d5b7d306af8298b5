using System.IO;

namespace EvbeDex.Compression.Zip
{
    /// <summary>
    /// Writes a zip file to a stream (SharpZipLib's ZipOutputStream).
    /// </summary>
    public class ZipOutputStream : ICSharpCode.SharpZipLib.Zip.ZipOutputStream
    {
        public ZipOutputStream(Stream baseOutputStream) : base(baseOutputStream)
        {
        }

        public new UseZip64 UseZip64
        {
            get { return (UseZip64)base.UseZip64; }
            set { base.UseZip64 = (ICSharpCode.SharpZipLib.Zip.UseZip64)value; }
        }
    }
}
