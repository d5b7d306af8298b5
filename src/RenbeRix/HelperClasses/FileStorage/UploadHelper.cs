/*
 * Validates one uploaded file or chunk and forwards it to the remote file receiver. The request
 * needs a token that FileStorageAuthorizer accepts for the same path, user and domain, plus a bare
 * file name. Its content must pass the global size limit, the extension blacklist and the
 * mailbox's remaining space. Each failure throws, and UploadHandler reports it as a 500.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using ZallaLio.Config;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.FileStorage;
using EvbeDex.Common.ExtensionMethods;

namespace RenbeRix.HelperClasses.FileStorage
{
    public static class UploadHelper
    {
        public static void DoUpload(HttpContext context)
        {
            string uploadValidationToken = context.Request["uploadValidationToken"];
            string path = context.Request["pathField"];
            string username = context.Request["userField"];
            string domain = context.Request["domainField"];
            string fileName = context.Request["name"];
            int chunkNumber = 0;
            // A chunk value that isn't an integer throws FormatException; a missing one means
            // chunk 0, the first or only part.
            if (context.Request["chunk"] != null)
                chunkNumber = int.Parse(context.Request["chunk"]);
            if (uploadValidationToken.IsNullOrEmpty() || path.IsNullOrEmpty())
                throw new Exception("Invalid Request");

            if (!FileStorageAuthorizer.IsAuthorized(uploadValidationToken, path, username, domain))
                throw new Exception("Not Authorized");

            string baseFileName = Path.GetFileName(fileName);
            // The name must have no directory part and must not be only dots and spaces:
            // docs/b.txt yields b.txt and is rejected, as is "..".
            if (fileName.IsNullOrEmpty() || baseFileName != fileName || baseFileName.TrimEnd('.', ' ').Length == 0)
                throw new Exception("Invalid Request");

            bool overwrite = false;
            if (context.Request["overwrite"] != null)
                overwrite = bool.Parse(context.Request["overwrite"]);

            // The first posted file's stream is used when any file was posted, otherwise the raw
            // request body.
            Stream stream = context.Request.Files.Count > 0 ? context.Request.Files[0].InputStream : context.Request.InputStream;

            UserData userData = new UserData { SessionStr = RemoteWrapper.bypassStr };
            var globalSettings = RemoteWrapper.GetGlobalMailSettings(userData);

            // The limit is checked against the whole request body, not just the file. The 1024L
            // keeps the KB-to-byte conversion in 64-bit math.
            if (globalSettings.FileStorageSettings.FileRestriction.MaxSizeEnabled && context.Request.InputStream.Length > (globalSettings.FileStorageSettings.FileRestriction.MaxSizeInKb * 1024L))
                throw new FileTooBigException(GlobalStrings.MaxFileSizeExceeded, fileName);

            string fileExtension = Path.GetExtension(fileName).TrimStart('.');
            // The extension is compared without its dot, so report.PDF is checked as PDF.
            if (globalSettings.FileStorageSettings.FileRestriction.BlackList.Any(fri => fri.Extension.EqualsInvariant(fileExtension)))
                throw new DisallowedFileException(GlobalStrings.FileNotAllowed, fileName);

            var mailboxinfo = RemoteWrapper.GetMailboxInformation(userData, username, domain);
            if (context.Request.InputStream.Length > mailboxinfo.SizeLeftInBytes)
                throw new FileTooBigException(GlobalStrings.MaxFileSizeExceeded, fileName);

            IStorageFileReceiver fileReceiver = RemoteFileReceiverFactory.GetFileReceiver();
            IStorageFileSender fileSender = new FileSenderBasedOnStream(stream, stream.Length, fileName, fileName, false);
            // chunkNumber > 0 tells the receiver whether this is a chunk after the first.
            fileReceiver.ReceiveContent(domain, username, path, fileName, overwrite, chunkNumber > 0,
                fileSender, stream.Length, null);
        }
    }
}
