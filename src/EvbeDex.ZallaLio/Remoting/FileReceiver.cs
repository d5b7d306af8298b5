using System;
using System.IO;
using EvbeDex.ZallaLio.MailStore;
using ZallaLio.RemoteInterface.FileStorage;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The service's remoting object for uploads into a user's file storage (the domain's
    /// UserFiles folder), reached at tcp://HOST:17001/FileReceiver or ipc://ZallaLio/FileReceiver.
    /// It pulls the content from the web's sender in portions and writes it to the file.
    /// </summary>
    public class FileReceiver : MarshalByRefObject, IStorageFileReceiver
    {
        private const int PortionSize = 256 * 1024;

        /// <summary>
        /// The folder path is taken below the user's file storage, '/' or '\' separating its
        /// levels. An existing file is replaced only with overwriteExisting; with append the
        /// content goes on its end. The sender is disposed once the transfer ends.
        /// </summary>
        public void ReceiveContent(string domainName, string userName, string fileStorePath, string fileName, bool overwriteExisting, bool append, IStorageFileSender sender, Int64 totalSize, IFileProgress progress)
        {
            try
            {
                Domain domain;
                User user;
                if (!Mail.mailman.GetDomain(domainName, out domain) || !domain.GetUser(userName, out user))
                    throw new ArgumentException("User not found: " + userName + "@" + domainName);

                string folder = domain.GetUserFileStorageDirectory(userName);
                foreach (string part in (fileStorePath ?? "").Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
                    folder = Path.Combine(folder, part);
                Directory.CreateDirectory(folder);

                string path = Path.Combine(folder, fileName);
                if (!append && !overwriteExisting && File.Exists(path))
                    throw new IOException("The file already exists: " + fileName);

                long received = 0;
                using (FileStream stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write))
                {
                    while (received < totalSize)
                    {
                        byte[] portion = sender.GetNextPortion(Math.Min(PortionSize, totalSize - received));
                        if (portion == null || portion.Length == 0)
                            break;
                        stream.Write(portion, 0, portion.Length);
                        received += portion.Length;
                        if (progress != null)
                            progress.Progress((int)(received * 100 / totalSize));
                    }
                }
                if (received < totalSize)
                    throw new IOException(string.Format("The upload of {0} ended after {1} of {2} bytes", fileName, received, totalSize));
                if (progress != null)
                    progress.Completed();
            }
            finally
            {
                sender.Dispose();
            }
        }
    }
}
