using System;

namespace ZallaLio.RemoteInterface.FileStorage
{
    public interface IStorageFileReceiver
    {
        /// <summary>
        /// Content is pulled from the sender in portions until totalSize bytes arrive; progress
        /// reports along the way. With append the content goes on the end of the file (an
        /// upload's later chunks).
        /// </summary>
        void ReceiveContent(string domainName, string userName, string fileStorePath, string fileName, bool overwriteExisting, bool append, IStorageFileSender sender, Int64 totalSize, IFileProgress progress);
    }
}
