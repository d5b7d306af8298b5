using EvbeDex.Common;
using System;
using System.IO;

namespace RenbeRix.HelperClasses
{
    public class StreamUtils
    {
        /// <summary>
        /// Reads from the current position to the end of the stream, for streams that cannot seek.
        /// An empty stream gives a zero-length array.
        /// </summary>
        public static byte[] StreamToBytesNoSeek(Stream readableStream)
        {
            //zero byte array in case there is no data to read
            byte[] result = new byte[0];

            int bytesRead = 0;

            //read stream in 1K chunks at a time
            do
            {
                byte[] readBuffer = new byte[1024];
                // The array is regrown and copied on each chunk, so reading a large stream costs
                // quadratic copying. For example, 3 KB takes three reallocations.
                bytesRead = readableStream.Read(readBuffer, 0, readBuffer.Length);

                if (bytesRead > 0)
                {
                    //save data to existing temp array
                    byte[] tempArray = result;

                    //increase our new array size
                    result = new byte[tempArray.Length + bytesRead];

                    //copy fir old data back to result
                    Array.Copy(tempArray, 0, result, 0, tempArray.Length);

                    //append new data to result
                    Array.Copy(readBuffer, 0, result, tempArray.Length, result.Length - tempArray.Length);
                }
            }
            while (bytesRead > 0);

            return result;
        }

        public static byte[] StreamToBytes(Stream readableStream)
        {
            // Needs a seekable stream. It always starts from position 0, whatever the current
            // position is.
            readableStream.Seek(0, SeekOrigin.Begin);

            //zero byte array in case there is no data to read
            byte[] result = new byte[0];

            int bytesRead = 0;

            //read stream in 1K chunks at a time
            do
            {
                byte[] readBuffer = new byte[1024];
                bytesRead = readableStream.Read(readBuffer, 0, readBuffer.Length);

                if (bytesRead > 0)
                {
                    //save data to existing temp array
                    byte[] tempArray = result;

                    //increase our new array size
                    result = new byte[tempArray.Length + bytesRead];

                    //copy fir old data back to result
                    Array.Copy(tempArray, 0, result, 0, tempArray.Length);

                    //append new data to result
                    Array.Copy(readBuffer, 0, result, tempArray.Length, result.Length - tempArray.Length);
                }
            }
            while (bytesRead > 0);

            return result;
        }
    }
}
