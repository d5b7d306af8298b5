using System;
using System.IO;

namespace ZallaLio.RemoteInterface.FileStorage
{
    /// <summary>
    /// A read-only, forward-only stream over an <see cref="IStorageFileSender"/>: each Read that
    /// finds the buffer empty pulls the next portion (at most portionSize bytes) from the sender,
    /// until totalSize bytes have come or the sender returns an empty portion. Disposing the
    /// stream disposes the sender.
    /// </summary>
    public class RemoteStream : Stream
    {
        private readonly IStorageFileSender sender;
        private readonly long totalSize;
        private readonly int portionSize;
        private byte[] buffer = new byte[0];
        private int bufferPosition;
        private long position;
        private bool disposed;

        public RemoteStream(IStorageFileSender sender, long totalSize, int portionSize)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");
            if (portionSize <= 0)
                throw new ArgumentOutOfRangeException("portionSize");
            this.sender = sender;
            this.totalSize = totalSize;
            this.portionSize = portionSize;
        }

        public override bool CanRead { get { return !disposed; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return totalSize; } }

        public override long Position
        {
            get { return position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] array, int offset, int count)
        {
            if (disposed)
                throw new ObjectDisposedException(GetType().Name);
            if (bufferPosition >= buffer.Length)
            {
                if (position >= totalSize)
                    return 0;
                buffer = sender.GetNextPortion(Math.Min(portionSize, totalSize - position)) ?? new byte[0];
                bufferPosition = 0;
                if (buffer.Length == 0)
                    return 0;
            }
            int read = Math.Min(count, buffer.Length - bufferPosition);
            Buffer.BlockCopy(buffer, bufferPosition, array, offset, read);
            bufferPosition += read;
            position += read;
            return read;
        }

        public override void Flush() { }

        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] array, int offset, int count) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                disposed = true;
                sender.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
