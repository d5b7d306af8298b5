/*
 * Stores fixed-size blocks of 32-bit counters in one binary file and reads or overwrites them by
 * block and slot. The file starts with a block count and a table of (start offset, slot count)
 * pairs; InitializeHeader writes this table and AddBlock extends it. Block data is appended after
 * the reserved table space. Every public method first triggers Load, which reads the table into
 * memory once or creates the file, and the file reads and writes run under fileLockObj.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// One entry of the header table: the byte offset where a block's slots begin and the number of
    /// 4-byte slots it holds.
    /// </summary>
    public class StatisticFileHeaderItem
    {
        public int startOffset;
        public int itemCount;
        public override string ToString()
        {
            return string.Format("Start Offset = {0}, Data Slots = {1}", startOffset, itemCount);
        }
    }
    public class StatisticFileWriteItem
    {
        public StatisticFileWriteItem()
        {
        }
        public StatisticFileWriteItem(int blockIndex, int writeOffset, int writeValue)
        {
            this.blockIndex = blockIndex;
            this.writeOffset = writeOffset;
            this.writeValue = writeValue;
        }
        public int writeValue;
        public int blockIndex;
        public int writeOffset;
    }
    /// <summary>
    /// Names readCount slots, starting at slot readBlockOffset, of block blockIndex.
    /// </summary>
    public class StatisticFileReadItem
    {
        public int blockIndex;
        public int readBlockOffset;
        public int readCount;
    }
    public class StatisticFile
    {
        private const int zero = 0;
        private string filePath = "";
        /// <summary>
        /// The count Load read from the file. AddBlock does not update it, whereas BlockCount
        /// returns the length of the in-memory list.
        /// </summary>
        private int blockCount;
        private List<StatisticFileHeaderItem> headerItemList = new List<StatisticFileHeaderItem>();
        private bool loaded;
        private object fileLockObj = new object();

        public StatisticFile(string filePath)
        {
            this.filePath = filePath;
        }
        public int BlockCount
        {
            get
            {
                if (!loaded)
                {
                    Load();
                }
                return headerItemList.Count;
            }
        }
        public override string ToString()
        {
            if (!loaded)
            {
                Load();
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0} Total Data Blocks\r\n", blockCount);

            for (int i = 0; i < headerItemList.Count; i++)
            {
                StatisticFileHeaderItem ghdr = headerItemList[i];
                sb.AppendFormat("\r\n{0}\r\n___________________________\r\n", ghdr.ToString());
                int[] statSlots = ReadStats(i, zero, ghdr.itemCount);

                bool newLine = false;
                for (int j = 0; j < statSlots.Length; j++)
                {
                    newLine = false;
                    // Prints ten values per line. After slots 10, 20 and so on, the separator is a
                    // line break instead of " - ". With 25 slots the last line holds 5 values, and
                    // the check below adds the closing line break.
                    if ((j + 1) % 10 == 0)
                    {
                        newLine = true;
                    }
                    sb.AppendFormat("{0}{1}", statSlots[j], newLine ? "\r\n" : " - ");
                }

                if (!newLine)
                {
                    sb.Append("\r\n");
                }
            }
            return sb.ToString();
        }
        public void AddBlock(int itemCount)
        {
            lock (fileLockObj)
            {
                if (!loaded)
                {
                    Load();
                }

                FileInfo fi = new FileInfo(filePath);
                // The new block starts at the current end of the file. On a fresh file of 16004
                // bytes, AddBlock(24) records offset 16004, and the next block starts at 16004 +
                // 24*4 = 16100.
                int newBlockOffset = (int)fi.Length;
                // File.OpenWrite does not truncate the file, so the seeks below overwrite in place
                // and the end of the file stays at the existing length.
                using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(filePath)))
                {
                    int blockCt = headerItemList.Count;
                    // Table entries are 8 bytes long and follow the 4-byte count, so block 0's
                    // entry sits at offset 4 and block 2's at offset 20.
                    int fileOffset = 4 + (blockCt * 8);

                    bw.Seek(fileOffset, SeekOrigin.Begin);
                    bw.Write((int) newBlockOffset);
                    bw.Write((int) itemCount);

                    bw.Seek(0, SeekOrigin.End);
                    for (int i = 0; i < itemCount; i++)
                    {
                        bw.Write((int) 0);
                    }

                    // The stored count is raised only after the entry and the slots have been
                    // written.
                    bw.Seek(0, SeekOrigin.Begin);
                    bw.Write((int)(headerItemList.Count + 1));
                }

                StatisticFileHeaderItem ghdr = new StatisticFileHeaderItem();
                ghdr.itemCount = itemCount;
                ghdr.startOffset = newBlockOffset;

                headerItemList.Add(ghdr);
            }

        }
        public void InitializeHeader()
        {
            lock (fileLockObj)
            {
                // CreateNew fails if the file already exists. Writes the zero count plus 4000 zero
                // ints, which reserves 16000 bytes, room for 2000 table entries, before the first
                // data block.
                using (BinaryWriter bw = new BinaryWriter(File.Open(filePath, FileMode.CreateNew, FileAccess.Write)))
                {
                    bw.Write((int)0);
                    for (int i = 0; i < 4000; i++)
                    {
                        bw.Write((int)0);
                    }
                }
            }
        }
        private void Load()
        {
            lock (fileLockObj)
            {
                if (loaded)
                {
                    return;
                }

                // Creates a missing file with an empty table and leaves the list empty. Load takes
                // the lock itself and checks loaded again, so callers that do not hold the lock
                // are covered.
                if (File.Exists(filePath))
                {
                    using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                    {
                        blockCount = br.ReadInt32();
                        for (int i = 0; i < blockCount; i++)
                        {
                            StatisticFileHeaderItem ghdr = new StatisticFileHeaderItem();
                            ghdr.startOffset = br.ReadInt32();
                            ghdr.itemCount = br.ReadInt32();
                            headerItemList.Add(ghdr);
                        }
                    }
                }
                else
                {
                    InitializeHeader();
                }
                loaded = true;
            }
        }
        public void WriteStats(StatisticFileWriteItem[] writeItems)
        {
            lock (fileLockObj)
            {
                if (!loaded)
                {
                    Load();
                }

                using (BinaryWriter bw = new BinaryWriter(File.OpenWrite(filePath)))
                {
                    foreach (StatisticFileWriteItem item in writeItems)
                    {
                        // Skips an out-of-range block index or slot offset without error; the
                        // remaining items are still written.
                        if (item.blockIndex >= headerItemList.Count)
                        {
                            continue;
                        }

                        StatisticFileHeaderItem headerItem = headerItemList[item.blockIndex];

                        if (item.writeOffset >= headerItem.itemCount)
                        {
                            continue;
                        }

                        // Byte position of the slot: the block start plus 4 bytes per slot, so
                        // slot 3 of a block at 16004 sits at 16016. The new value replaces
                        // whatever was there.
                        int writeStart = headerItem.startOffset + (item.writeOffset * 4);

                        bw.Seek(writeStart, SeekOrigin.Begin);
                        bw.Write(item.writeValue);
                    }
                }
            }
        }
        public int[] ReadStats(StatisticFileReadItem readItem)
        {
            return ReadStats(readItem.blockIndex, readItem.readBlockOffset, readItem.readCount);
        }
        public int[] ReadStats(int blockIndex, int readBlockOffset, int readCount)
        {
            int[] retval = new int[0];
            lock (fileLockObj)
            {
                if (!loaded)
                {
                    Load();
                }

                using (BinaryReader br = new BinaryReader(File.OpenRead(filePath)))
                {
                    if (blockIndex >= headerItemList.Count)
                    {
                        return retval;
                    }
                    StatisticFileHeaderItem headerItem = headerItemList[blockIndex];

                    // Returns an empty array, not a partial one, for a range that runs past the
                    // block; offset 20 with count 5 on a 24-slot block gives nothing.
                    if (readCount + readBlockOffset > headerItem.itemCount)
                    {
                        return retval;
                    }

                    long startOffset = headerItem.startOffset + (readBlockOffset * 4);
                    br.BaseStream.Seek(startOffset, SeekOrigin.Begin);
                    retval = new int[readCount];
                    for (int i = 0; i < readCount; i++)
                    {
                        retval[i] = br.ReadInt32();
                    }
                }
            }
            return retval;
        }
    }
}
