using System;
using System.IO;

namespace RenbeRix.HelperClasses
{
    /// <summary>
    /// Various utilities for File objects
    /// </summary>
    public class FileUtils
    {
        private FileUtils() { }

        /// <summary>
        /// Saves a file with the specified contents
        /// </summary>
        /// <param name="filename">Full path to file to save</param>
        /// <param name="content">Content to save in file
        /// This method will overwrite any file that has the same name/path.</param>
        public static void SaveFile(string filename, byte[] content)
        {
            try
            {
                string directory = Path.GetDirectoryName(filename);
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);
                // FileMode.Create truncates any existing file at this path, so it is replaced
                // rather than appended to.
                using (FileStream fstream = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    fstream.Write(content, 0, content.Length);
                }
            }
            catch (Exception ex)
            {
                Utility.LogError(ex, "Could not save file " + filename);
            }
        }
    }
}
