using System;
using System.Collections;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore
{
	public class StatHeader
	{
        /// <summary>
        /// Indexed by the StatisticDataType value, and index 0 is unused. 5952 is 31 days * 24
        /// hours * 8 bytes, which is room for one long per hour of the longest month.
        /// </summary>
        private static int[] blockSizes           = new int[] {0, 5952, 5952, 5952, 5952};
		private ArrayList items                   = new ArrayList();
        /// <summary>
        /// Data blocks begin after this fixed header area. The first block starts at offset 602.
        /// </summary>
        public const int headerSize               = 602;

		public ArrayList Items { get { return items; } }

		public void AddItem(StatisticDataType statType)
		{
			int offset = GetNextBlockStart();
			items.Add(new StatItem(statType, offset));
		}

		/// <summary>
		/// Retrieves the offset of the position in the file for the 
		/// given StatisticDataType
		/// </summary>
		/// <param name="statType">Type of data to retrieve the offset for, see <see cref="StatisticDataType"/></param>
		/// <returns>starting offset of the data type given</returns>
		public int GetBlockStart(StatisticDataType statType)
		{
			// Returns -1 when the type is not in the header. If the type appears twice, the last
			// offset wins.
			int retVal = -1;

			foreach(StatItem hdr in items)
			{
				if(statType == hdr.Type)
					retVal = hdr.Offset;
			}

			return retVal;
		}

		/// <summary>
		/// Calculates the starting offset of the next block of data.  Used in 
		/// adding a new statistic
		/// </summary>
		/// <returns>Starting offset of the next block of data</returns>
		public int GetNextBlockStart()
		{
            int offset = headerSize;

            if(items.Count > 0)
            {
                StatItem lastItem = (StatItem)items[items.Count-1];
                // Blocks are packed in the order they were added. For example, a second item
                // starts at 602 + 5952 = 6554.
                offset = lastItem.Offset + GetBlockSize(lastItem.Type);
            }

            return offset;
		}

		public static int GetBlockSize(StatisticDataType statType)
		{
			return blockSizes[(int)statType];
		}

		public void Load(string filePath)
		{
			FileStream fs = null;
			BinaryReader br = null;
			
			try
			{
				fs = File.Open(filePath, System.IO.FileMode.Open);
				br = new BinaryReader(fs);
				Load(br);
			}
			finally
			{
                if(br != null)
                    br.Close();
                else if(fs != null)
				    fs.Close();
			}
		}

		public void Load(BinaryReader binReader)
		{
			int type = -1;
			int offset = 0;

            // The header always sits at the very start of the file: an Int16 count, then pairs of
            // Int16 type and Int32 offset.
            binReader.BaseStream.Seek(0, SeekOrigin.Begin);
			items.Clear();
			short itemCount = binReader.ReadInt16();
			
			for(int i = 0; i < itemCount; i++)
			{
				type = (int)binReader.ReadInt16();
				offset = binReader.ReadInt32();

				// The smallest stat is 1, so 0 means an error
				if(type == 0)
					throw new Exception("Bad stat file header. Item type does not exist.");

				items.Add(new StatItem((StatisticDataType)type, offset));
			}
		}

		public void Write(BinaryWriter binWriter)
		{
            binWriter.BaseStream.Seek(0, SeekOrigin.Begin);
			binWriter.Write((short)items.Count);

			foreach(StatItem item in items)
			{
				binWriter.Write((short)item.Type);
				binWriter.Write(item.Offset);
			}
		}

	}
}
