/*
 * Reads single entries out of zip archives and builds new archives with the
 * EvbeDex.Compression.Zip library. ExtractFileEntry copies one entry into a file and GetEntryText
 * appends one entry to a StringBuilder; both read the entry as text line by line and return
 * quietly when the archive is missing or any step throws. ZipFiles creates a fresh archive through
 * GetNewZipOutputStream and adds each existing input file as an entry named by its file name
 * alone.
 */
using System.IO;

using EvbeDex.Compression.Zip;
using EvbeDex.Compression.Zip.Compression.Streams;
using System.Collections.Generic;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore.Zip
{
    /// <summary>
    /// Helper class for zipping and working with zip files
    /// </summary>
    public class ZipHelper
    {
        /// <summary>
        /// The entry is rewritten as text, one line at a time, so each line in the output ends with
        /// StreamWriter's newline whatever line ending the entry used.
        /// </summary>
        public static void ExtractFileEntry(string zipFilePath, string entryName, string destFilePath)
        {
            if (!File.Exists(zipFilePath))
                return;
            
            Stream s = null;
            ZipFile z = null;
            try
            {
                using (FileStream fs = File.OpenRead(zipFilePath))
                {
                    z = new ZipFile(fs);
                    ZipEntry entry = z.GetEntry(entryName);
                    // Any exception from here on is swallowed by the empty catch, so the caller
                    // gets no signal and the destination file may be left partly written.
                    s = z.GetInputStream(entry);
                    using (StreamReader sr = new StreamReader(s))
                    {
                        using (FileStream fileStream = File.Open(destFilePath, FileMode.Create, FileAccess.Write))
                        {
                            using (StreamWriter streamWriter = new StreamWriter(fileStream))
                            {
                                string line = sr.ReadLine();
                                while (line != null)
                                {
                                    streamWriter.WriteLine(line);
                                    line = sr.ReadLine();
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            finally
            {
                // The entry stream and archive are created outside the using blocks, so they are
                // closed here whether or not an exception occurred.
                if (s != null)
                    s.Close();
                if (z != null)
                    z.Close();
            }
        }

        /// <summary>
        /// Each line is appended followed by AppendLine's newline; after a failure the caller's
        /// builder may hold only part of the entry text.
        /// </summary>
        public static void GetEntryText(string zipFilePath, string entryName, StringBuilder stringBuilder)
        {
            if (!File.Exists(zipFilePath))
                return;

            Stream s = null;
            ZipFile z = null;
            try
            {
                using (FileStream fileStream = File.OpenRead(zipFilePath))
                {
                    z = new ZipFile(fileStream);
                    ZipEntry entry = z.GetEntry(entryName);
                    s = z.GetInputStream(entry);
                    using (StreamReader sr = new StreamReader(s))
                    {
                        string line = sr.ReadLine();
                        while (line != null)
                        {
                            stringBuilder.AppendLine(line);
                            line = sr.ReadLine();
                        }
                    }
                }
            }
            catch { }
            finally
            {
                if (s != null)
                    s.Close();
                if (z != null)
                    z.Close();
            }
        }
        
        /// <summary>
        /// Zips the given files to the given zip
        /// </summary>
        /// <param name="filesToZipList"></param>
        /// <param name="destZipFilePath"></param>
        public static void ZipFiles(List<string> filesToZipList, string destZipFilePath)
        {
            ZipOutputStream zipOutStream = null;
            // One 8192-byte buffer is reused for every file; a 20000-byte file, for example, is
            // copied as chunks of 8192, 8192 and 3616 bytes.
            byte[] buffer = new byte[8192];
            ZipEntry entry = null;
            int sourceBytes = 0;

            try
            {
                zipOutStream = GetNewZipOutputStream(destZipFilePath);
                foreach (string filePathToZip in filesToZipList)
                {
                    // Paths that do not exist are skipped silently, and the entry name drops the
                    // folder, so two inputs named "a.log" in different folders both become entries
                    // named "a.log".
                    if (File.Exists(filePathToZip))
                    {
                        using (FileStream fileStream = File.OpenRead(filePathToZip))
                        {
                            entry = new ZipEntry(Path.GetFileName(filePathToZip));
                            zipOutStream.PutNextEntry(entry);
                            sourceBytes = fileStream.Read(buffer, 0, buffer.Length);
                            while (sourceBytes > 0)
                            {
                                zipOutStream.Write(buffer, 0, sourceBytes);
                                sourceBytes = fileStream.Read(buffer, 0, buffer.Length);
                            }
                        }
                    }
                }
            }
            finally
            {
                // There is no catch here, so exceptions reach the caller, but Finish and Close
                // still run and close the archive with the entries written so far.
                if (zipOutStream != null)
                {
                    zipOutStream.Finish();
                    zipOutStream.Close();
                }
            }
        }

        private static ZipOutputStream GetNewZipOutputStream(string zipFilePath)
        {
            // Any existing archive is deleted first, so the output holds only the files added by
            // this call.
            if (File.Exists(zipFilePath))
                File.Delete(zipFilePath);

            ZipOutputStream zipOutStream = new ZipOutputStream(File.Create(zipFilePath));
            zipOutStream.UseZip64 = UseZip64.Off;
            // Level 9 is the strongest of the deflate compression levels 0 to 9.
            zipOutStream.SetLevel(9);

            return zipOutStream;
        }
    }
}
