/*
 * Reads a stream to its end into a byte array without using Length or Seek, so it works on
 * forward-only streams such as decompression streams.
 */
using System;
using System.IO;

namespace RenbeRix.HelperClasses.Files
{
    public static class StreamUtils
    {
        public static byte[] StreamToBytesNoSeek(Stream readableStream)
        {
            byte[] buffer = new byte[] { };
            int bytesRead;
            do
            {
                byte[] tempBuffer = new byte[1024];
                bytesRead = readableStream.Read(tempBuffer, 0, tempBuffer.Length);
                if (bytesRead > 0)
                {
                    byte[] oldBuffer = buffer;
                    buffer = new byte[oldBuffer.Length + bytesRead];
                    Array.Copy(oldBuffer, 0, buffer, 0, oldBuffer.Length);
                    // Each read grows the array by exactly bytesRead: a 2,500-byte stream arrives
                    // as 1,024, 1,024 and 452 bytes and ends as a 2,500-byte array.
                    Array.Copy(tempBuffer, 0, buffer, oldBuffer.Length, buffer.Length - oldBuffer.Length);
                }
            } while (bytesRead > 0);
            return buffer;
        }
    }
}
