using System;
using System.IO;
using System.Text;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// The ActiveSync TimeZone of a calendar item: a Windows TIME_ZONE_INFORMATION (biases in
    /// minutes, UTC = local time + Bias), written as 172 bytes in base64.
    /// </summary>
    [Serializable]
    public class TimeZone
    {
        public int Bias;
        public string StandardName = "";
        public SystemTime StandardDate = new SystemTime();
        public int StandardBias;
        public string DaylightName = "";
        public SystemTime DaylightDate = new SystemTime();
        public int DaylightBias;

        public string ToB64String()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Bias);
                WriteName(writer, StandardName);
                WriteTime(writer, StandardDate);
                writer.Write(StandardBias);
                WriteName(writer, DaylightName);
                WriteTime(writer, DaylightDate);
                writer.Write(DaylightBias);
                writer.Flush();
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// A name takes 32 UTF-16 characters, the last one ending it.
        /// </summary>
        private static void WriteName(BinaryWriter writer, string name)
        {
            byte[] bytes = new byte[64];
            string text = name ?? "";
            if (text.Length > 31)
                text = text.Substring(0, 31);
            Encoding.Unicode.GetBytes(text, 0, text.Length, bytes, 0);
            writer.Write(bytes);
        }

        private static void WriteTime(BinaryWriter writer, SystemTime time)
        {
            writer.Write((short)time.year);
            writer.Write((short)time.month);
            writer.Write((short)time.dayofweek);
            writer.Write((short)time.day);
            writer.Write((short)time.hour);
            writer.Write((short)time.minute);
            writer.Write((short)time.second);
            writer.Write((short)time.milliseconds);
        }
    }
}
