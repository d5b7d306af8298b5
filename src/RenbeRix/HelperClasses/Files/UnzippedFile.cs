/*
 * Mutable field holder for one file entry: name, path, raw bytes, comment, size, version and an
 * encryption flag.
 */
#region

using System.IO;
using System.IO.Compression;

#endregion

namespace RenbeRix.HelperClasses.Files
{
    internal class UnzippedFile
    {
        public string Comment;
        public byte[] Content;
        public bool IsEncrypted;
        public string Name;
        public string Path;
        public int Size;
        public int Version;
    }
}
