/*
 * One upload grant: which user may upload to which folder, and when it was granted, so old grants
 * can be purged.
 */
using System;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.FileStorage
{
    public class FileStorageAuthorization
    {
        public UserData AuthorizedUser { get; set; }
        public DateTime TimeAuthorized { get; set; }
        public string AuthorizedPath { get; set; }
    }
}
