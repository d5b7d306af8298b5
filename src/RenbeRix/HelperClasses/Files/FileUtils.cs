/*
 * Writes a byte array to a file, creating the parent folder if needed and replacing any existing
 * file.
 */
using System;
using System.IO;
using RenbeRix.HelperClasses.Misc;


namespace RenbeRix.HelperClasses.Files
{
    public static class FileUtils
    {
        public static void SaveFile(string filename, byte[] content)
        {
            try
            {
                string parentDir = Path.GetDirectoryName(filename);
                if (!Directory.Exists(parentDir))
                    Directory.CreateDirectory(parentDir);

                using (FileStream file = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    file.Write(content, 0, content.Length);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers get no signal that the file wasn't
                // written.
                Utility.LogError(ex, @"Could not save file " + filename);
            }
        }
    }
}
