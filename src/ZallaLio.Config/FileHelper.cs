using System.IO;
using EvbeDex.Common;
using EvbeDex.Standards;

namespace ZallaLio.Config
{
    public class FileHelper
    {
        /// <summary>
        /// Commit an "INFLIGHT" temp file to replace the actual one. Save the existing one with the "BACKUP" suffix.
        /// </summary>
        /// <param name="TempFilename"></param>
        /// <param name="BackupFilename"></param>
        /// <param name="ActualFilename"></param>
        public static bool CommitTempFile(string TempFilename, string BackupFilename, string ActualFilename)
        {
            // Swap the in-flight temp file into the actual file
            try
            {
                // A missing temp file must not leave a zero length actual file behind, so check the temp file exists first
                if (File.Exists(TempFilename))
                {
                    // Delete the old backup file
                    if (File.Exists(BackupFilename))
                        File.Delete(BackupFilename);

                    // Move our actual file aside to act as a backup
                    if (File.Exists(ActualFilename))
                        File.Move(ActualFilename, BackupFilename);

                    // Move the temp file into place as actual file
                    File.Move(TempFilename, ActualFilename);
                }
            }
            catch
            {
                // A failure after the actual file was moved aside leaves only the backup in place.
                return false;
            }

            return true;
        }

    }
}
