using System;
using System.IO;
using System.Text;

namespace EvbeDex.ActiveSync.Converters
{
    /// <summary>
    /// Reads the compressed RTF that devices send as RTF bodies (MS-OXRTFCP: a 16-byte header,
    /// then LZ77 runs over a 4096-byte dictionary primed with common RTF text).
    /// </summary>
    public static class CompressedRTFConverter
    {
        private const string Prebuf = "{\\rtf1\\ansi\\mac\\deff0\\deftab720{\\fonttbl;}{\\f0\\fnil \\froman \\fswiss \\fmodern \\fscript \\fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\\colortbl\\red0\\green0\\blue0\r\n\\par \\pard\\plain\\f0\\fs20\\b\\i\\u\\tab\\tx";
        private const uint Compressed = 0x75465A4C;   // "LZFu"
        private const uint Uncompressed = 0x414C454D; // "MELA"

        /// <summary>
        /// The RTF text of base64 compressed RTF.
        /// </summary>
        public static string DecompressRTFB64(string base64)
        {
            byte[] rtf = Decompress(Convert.FromBase64String(base64));
            return Encoding.GetEncoding(28591).GetString(rtf);
        }

        public static byte[] Decompress(byte[] data)
        {
            if (data.Length < 16)
                throw new ArgumentException("Compressed RTF is shorter than its header");
            int compSize = BitConverter.ToInt32(data, 0);
            int rawSize = BitConverter.ToInt32(data, 4);
            uint compType = BitConverter.ToUInt32(data, 8);
            int end = Math.Min(data.Length, compSize + 4);

            if (compType == Uncompressed)
            {
                byte[] raw = new byte[Math.Min(rawSize, data.Length - 16)];
                Array.Copy(data, 16, raw, 0, raw.Length);
                return raw;
            }
            if (compType != Compressed)
                throw new ArgumentException("Unknown compressed RTF type");

            byte[] dictionary = new byte[4096];
            Encoding.ASCII.GetBytes(Prebuf, 0, Prebuf.Length, dictionary, 0);
            int write = Prebuf.Length;
            MemoryStream output = new MemoryStream(rawSize);
            int pos = 16;
            while (pos < end)
            {
                int control = data[pos++];
                for (int bit = 0; bit < 8 && pos < end; bit++)
                {
                    if ((control & (1 << bit)) == 0)
                    {
                        byte b = data[pos++];
                        output.WriteByte(b);
                        dictionary[write] = b;
                        write = (write + 1) % 4096;
                        continue;
                    }
                    if (pos + 1 >= end)
                        return output.ToArray();
                    int reference = (data[pos] << 8) | data[pos + 1];
                    pos += 2;
                    int offset = reference >> 4;
                    int length = (reference & 0x0F) + 2;
                    if (offset == write)
                        return output.ToArray();
                    for (int i = 0; i < length; i++)
                    {
                        byte b = dictionary[(offset + i) % 4096];
                        output.WriteByte(b);
                        dictionary[write] = b;
                        write = (write + 1) % 4096;
                    }
                }
            }
            return output.ToArray();
        }
    }
}
