using System;

namespace ZallaLio.RemoteInterface.FileStorage
{
    /// <summary>
    ///     Event arguments for a file upload and/or download
    /// </summary>
    public class FileProgressEventArgs : EventArgs
    {
        /// <summary> The file progress percent </summary>
        public int Percent;

        /// <summary>
        ///     Instantiates the file progress event arguments
        /// </summary>
        /// <param name="percent"> Percentage of the file that is uploaded/downloaded </param>
        public FileProgressEventArgs(int percent)
        {
            // The value is stored as passed; nothing here clamps it to the range 0 to 100.
            Percent = percent;
        }
    }
}
