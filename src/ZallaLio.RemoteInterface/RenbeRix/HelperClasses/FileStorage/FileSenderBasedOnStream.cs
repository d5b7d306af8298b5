/*
 * Serves a file to a remote caller in pieces. Because the class derives from MarshalByRefObject,
 * the caller works with this instance across the remoting boundary and pulls chunks with
 * GetNextPortion until it gets an empty array. Dispose closes the stream and, if asked to at
 * construction, deletes the file at the given path.
 */
using System;
using System.IO;

using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.FileStorage;

namespace RenbeRix.HelperClasses.FileStorage
{
    public class FileSenderBasedOnStream : MarshalByRefObject, IStorageFileSender, IDisposable
    {
        [NonSerialized]
        private readonly Stream _stream;
        public long TotalSize { get; private set; }
        public string FileName { get; private set; }
        private readonly String _fullFilePath;
        private readonly bool _deleteFileOnDispose;
        public FileSenderBasedOnStream(Stream stream, long totalSize, String fullFilePath, String fileName, bool deleteFileOnDispose)
        {
            _stream = stream;
            _fullFilePath = fullFilePath;
            _deleteFileOnDispose = deleteFileOnDispose;
            TotalSize = totalSize;
            FileName = fileName;
        }

        /// <summary>
        /// The request is clamped to the bytes left. Example: with a length of 10000, a position of
        /// 8192 and a request for 4096, a 1808-byte buffer is read. At the end of the stream the
        /// result is an empty array. Length and Position require a seekable stream.
        /// </summary>
        public byte[] GetNextPortion(long portionSize)
        {
            portionSize = Math.Min(_stream.Length - _stream.Position, portionSize);
            var bytes = new byte[portionSize];
            portionSize = _stream.Read(bytes, 0, bytes.Length);
            // Read may return fewer bytes than asked for, so the result is trimmed to the bytes
            // actually read.
            if (portionSize != bytes.Length)
            {
                var lastBytes = new byte[portionSize];
                Buffer.BlockCopy(bytes, 0, lastBytes, 0, (int)portionSize);
                return lastBytes;
            }
            return bytes;
        }

        /// <summary>
        /// All errors are swallowed. The file is deleted only when the delete flag was set,
        /// HasValue holds for the path, and the file exists.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _stream.Close();
                _stream.Dispose();
                if (_fullFilePath.HasValue() && _deleteFileOnDispose && File.Exists(_fullFilePath)) File.Delete(_fullFilePath);
            }
            catch { }
        }
    }
}
