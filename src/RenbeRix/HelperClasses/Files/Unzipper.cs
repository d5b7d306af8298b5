/*
 * Expands a zip archive held in a stream into in-memory UnzippedFile records and skips directory
 * entries. Each entry's full decompressed content is read with StreamUtils.StreamToBytesNoSeek.
 * Results accumulate across Unzip calls in a list that Files exposes as a fresh array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace RenbeRix.HelperClasses.Files
{
    internal class Unzipper
    {
        private readonly List<UnzippedFile> _unzippedFiles;

        public Unzipper()
        {
            _unzippedFiles = new List<UnzippedFile>();
        }

        public UnzippedFile[] Files
        {
            // Returns a copy, so callers can't change the internal list.
            get { return _unzippedFiles.ToArray(); }
        }

        /// <exception cref="ZipException"></exception>
        public void Unzip(Stream stream, bool ignoreInvalidEntries)
        {
            ZipFile zipFile = new ZipFile(stream);

            foreach (ZipEntry entry in zipFile)
            {
                if (!entry.IsDirectory)
                {
                    try
                    {
                        UnzippedFile file = new UnzippedFile
                                                {
                                                    Comment = entry.Comment,
                                                    IsEncrypted = entry.IsCrypted,
                                                    Path = entry.Name,
                                                    Name = Path.GetFileName(entry.Name),
                                                    Version = entry.Version,
                                                    Content = StreamUtils.StreamToBytesNoSeek(zipFile.GetInputStream(entry))
                                                };
                        // Size is the decompressed length, not the stored compressed size.
                        file.Size = file.Content.Length;

                        _unzippedFiles.Add(file);
                    }
                    catch
                    {
                        // With ignoreInvalidEntries a failing entry is skipped; otherwise the
                        // error propagates, and files read before it remain in Files.
                        if (!ignoreInvalidEntries)
                            throw;
                    }
                }
            }
        }
    }
}
