/*
 * Builds a remoting proxy to the file receiver service, choosing the endpoint from the
 * MailServiceAddress app setting.
 */
using System;
using System.Configuration;
using ZallaLio.RemoteInterface.FileStorage;

namespace RenbeRix.HelperClasses.FileStorage
{
    public static class RemoteFileReceiverFactory
    {
        public static IStorageFileReceiver GetFileReceiver()
        {
            IStorageFileReceiver fileReceiverRemote;

            string smServiceAddress = ConfigurationManager.AppSettings["MailServiceAddress"];

            try
            {
                // The literal IPC selects the inter-process channel. A missing or empty setting
                // falls back to TCP on the local machine, and any other value is used as the host
                // name on the same fixed port.
                if (smServiceAddress == "IPC")
                    fileReceiverRemote = (IStorageFileReceiver)Activator.GetObject(typeof(IStorageFileReceiver), "ipc://ZallaLio/FileReceiver");
                else if (string.IsNullOrEmpty(smServiceAddress))
                    fileReceiverRemote = (IStorageFileReceiver)Activator.GetObject(typeof(IStorageFileReceiver), "tcp://127.0.0.1:17001/FileReceiver");
                else
                    fileReceiverRemote = (IStorageFileReceiver)Activator.GetObject(typeof(IStorageFileReceiver), "tcp://" + smServiceAddress + ":17001/FileReceiver");
            }
            catch
            {
                // If building the proxy fails, the local TCP endpoint is used instead.
                fileReceiverRemote = (IStorageFileReceiver)Activator.GetObject(typeof(IStorageFileReceiver), "tcp://127.0.0.1:17001/FileReceiver");
            }

            return fileReceiverRemote;
        }
    }
}
