using System.Text;

namespace EvbeDex.Common.ExtensionMethods
{
    public static class ByteArrayExtensions
    {
        /// <summary>
        /// The bytes as text lines of 16: offset, the bytes in hex, and the printable ones as
        /// characters (others as '.').
        /// </summary>
        public static string ToHexDump(this byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i += 16)
            {
                sb.Append(i.ToString("X8")).Append("  ");
                for (int j = 0; j < 16; j++)
                    sb.Append(i + j < bytes.Length ? bytes[i + j].ToString("X2") + " " : "   ");
                sb.Append(' ');
                for (int j = 0; j < 16 && i + j < bytes.Length; j++)
                    sb.Append(bytes[i + j] >= 32 && bytes[i + j] < 127 ? (char)bytes[i + j] : '.');
                sb.Append("\r\n");
            }
            return sb.ToString();
        }
    }
}
