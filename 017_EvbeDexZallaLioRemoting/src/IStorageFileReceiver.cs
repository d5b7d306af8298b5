using System;

namespace EvbeDex.ZallaLio.Remoting
{
    public interface IStorageFileReceiver
    {
        /// <summary>
        /// Content is pulled from the sender in portions until totalSize bytes arrive; progress
        /// reports along the way.
        /// </summary>
        void ReceiveContent(string domainName, string userName, string fileStorePath, string fileName, bool overwriteExisting, IStorageFileSender sender, Int64 totalSize, IFileProgress progress);
    }
}
