using System.Collections;
using System.IO;

namespace EvbeDex.Compression.Zip
{
    /// <summary>
    /// Reads a zip file (SharpZipLib's ZipFile); entries come back as this namespace's ZipEntry.
    /// </summary>
    public class ZipFile : ICSharpCode.SharpZipLib.Zip.ZipFile
    {
        public ZipFile(Stream stream) : base(stream)
        {
        }

        public ZipFile(string name) : base(name)
        {
        }

        /// <summary>
        /// The entry with the given name (case-insensitive), or null.
        /// </summary>
        public new ZipEntry GetEntry(string name)
        {
            ICSharpCode.SharpZipLib.Zip.ZipEntry entry = base.GetEntry(name);
            return entry == null ? null : new ZipEntry(entry);
        }

        public new IEnumerator GetEnumerator()
        {
            IEnumerator entries = base.GetEnumerator();
            while (entries.MoveNext())
                yield return new ZipEntry((ICSharpCode.SharpZipLib.Zip.ZipEntry)entries.Current);
        }
    }
}
