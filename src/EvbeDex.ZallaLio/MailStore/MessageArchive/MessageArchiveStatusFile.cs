using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace EvbeDex.ZallaLio.MailStore.MessageArchive
{
    /// <summary>
    /// Holds the status of processing a directory of sm files for the messages archive 
    /// </summary>
    public class MessageArchiveStatusFile
    {
        #region Private Members
        private string currentWorkItem = "";
        private MessageArchiveProcessingStatus processingStatus;
        private uint workCounter;
        private Dictionary<string, int> itemDict = new Dictionary<string, int>();
        private string directoryPath = "";
        private string filePath = "";
        private int fileVersion = 1;
        private int itemCount;
        private FileStream fileStream;
        private BinaryWriter binaryWriter;

        private bool isFileOpen;
        #endregion

        #region Public Properties
        /// <summary>
        /// Status of the processing
        /// </summary>
        public MessageArchiveProcessingStatus ProcessingStatus
        {
            get { return processingStatus; }
        }

        public uint WorkCounter
        {
            get { return workCounter; }
        }

        /// <summary>
        /// Get the name of the SM file that is currently being processed
        /// </summary>
        public string CurrentWorkItem
        {
            get { return currentWorkItem; }
        }

        /// <summary>
        /// The file names of the item(s) that has or is currently being processed
        /// </summary>
        public string[] ItemValues
        {
            get
            {
                return itemDict.Keys.ToArray();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// We need a new instance of this every time the program runs, as the BinaryWriter
        /// has to be closed in order to have the changes saved.
        /// </summary>
        /// <param name="directoryPath"></param>
        public MessageArchiveStatusFile(string directoryPath)
        {
            this.directoryPath = directoryPath;
            filePath = Path.Combine(directoryPath, "ProcessingStatus.dat");
            Load();
        }
        #endregion

        #region Public Methods
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Version = {0}\r\nProcessing Status: {1}\r\nCurrent Item: {2}\r\nWork Counter: {3}\r\nItem Count: {4}\r\n\r\n",
                fileVersion, processingStatus, currentWorkItem, workCounter, itemCount);

            sb.Append("Items\r\n_______________________________\r\n");

            foreach (string key in itemDict.Keys)
            {
                sb.AppendLine(key);
            }

            return sb.ToString();

        }

        private void OpenFile()
        {
            if (isFileOpen)
                return;

            if (fileStream != null || binaryWriter != null)
            {
                isFileOpen = true;
                CloseFile();
            }

            fileStream = File.Open(filePath, FileMode.OpenOrCreate);
            binaryWriter = new BinaryWriter(fileStream, Encoding.UTF8);

            isFileOpen = true;

        }

        /// <summary>
        /// Call when done with writing to file
        /// </summary>
        public void CloseFile()
        {
            if (!isFileOpen)
                return;

            if (fileStream != null)
            {
                try
                {
                    fileStream.Close();
                }
                catch
                {
                }
                fileStream = null;
            }

            if (binaryWriter != null)
            {
                try
                {
                    binaryWriter.Close();
                }
                catch
                {
                }
                binaryWriter = null;
            }

            isFileOpen = false;
        }

        /// <summary>
        /// Delete the status files
        /// </summary>
        public void DeleteFile()
        {
            processingStatus = MessageArchiveProcessingStatus.None;
            currentWorkItem = "";
            itemDict.Clear();
            itemCount = 0;

            File.Delete(filePath);
        }

        /// <summary>
        /// Update the overall status and current work item.  Will also save the updated
        /// status file.
        /// </summary>
        /// <param name="newStatus">The new overall status</param>
        /// <param name="workItem">The new current work item </param>
        /// <param name="newWorkCount">The new work counter</param>
        public void UpdateProcessingStatus(MessageArchiveProcessingStatus newStatus, string workItem, uint newWorkCount)
        {
            processingStatus = newStatus;
            currentWorkItem = workItem;
            workCounter = newWorkCount;
            WriteStatus();
        }

        /// <summary>
        /// Check to see if a particular file name is contained in the list of
        /// completed file names.
        /// </summary>
        /// <param name="fileName">the file name to check for</param>
        /// <returns>true if the list of completed files contains the file name, false if not</returns>
        public bool IsCompletedFile(string fileName)
        {
            string tFileName = fileName.Trim().ToLowerInvariant();
            return itemDict.ContainsKey(tFileName);
        }

        /// <summary>
        /// Add a file name to the list of completed file names.
        /// Also automatically increments and writes the amount of completed file count.
        /// </summary>
        /// <param name="fileName"></param>
        public void AddCompletedFile(string fileName)
        {
            string lcFileName = fileName.Trim().ToLowerInvariant();
            itemDict[lcFileName] = 0;
            itemCount++;
            WriteCompletedFile(lcFileName);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Write the status to the file preserving any saved data
        /// </summary>
        private void WriteStatus()
        {
            OpenFile();

            byte[] savedItems = new byte[0];
            if (fileStream.Length > 0)
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8);
                binaryReader.ReadInt32();
                binaryReader.ReadByte();
                binaryReader.ReadUInt32();
                binaryReader.ReadUInt32();
                binaryReader.ReadString();
                savedItems = binaryReader.ReadBytes((int)(fileStream.Length - fileStream.Position));
            }

            binaryWriter.Seek(0, SeekOrigin.Begin);
			binaryWriter.Write(1); // version
            binaryWriter.Write((byte)processingStatus);
            binaryWriter.Write((UInt32)itemCount);
            binaryWriter.Write(workCounter);
            binaryWriter.Write(currentWorkItem);
            binaryWriter.Write(savedItems);
            binaryWriter.Flush();
            fileStream.SetLength(fileStream.Position);
        }

        /// <summary>
        /// Write a file that is complete to the status file (first updating the status info part as well)
        /// </summary>
        /// <param name="fileName">The file that has been completed</param>
        private void WriteCompletedFile(string fileName)
        {
            OpenFile();

			WriteStatus();

			// Write the file that is completed
            binaryWriter.Seek(0, SeekOrigin.End);
            binaryWriter.Write(fileName);
        }

        /// <summary>
        /// Load a previously saved status file
        /// </summary>
        private void Load()
        {
            if (!File.Exists(filePath))
                return; // status file does not exist

            using (FileStream fileStream = File.OpenRead(filePath))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream, Encoding.UTF8))
                {
                    fileVersion = binaryReader.ReadInt32();
                    processingStatus = (MessageArchiveProcessingStatus)binaryReader.ReadByte();
                    itemCount = binaryReader.ReadInt32();
                    workCounter = binaryReader.ReadUInt32();
                    currentWorkItem = binaryReader.ReadString();

                    try
                    {
                        for (int i = 0; i < itemCount; i++)
                        {
                            string item = binaryReader.ReadString();
                            itemDict[item] = 0;
                        }
                    }
                    catch
                    {
                        // error happened trying to read the item values, set the item count to the count of items in list.
                        itemCount = itemDict.Count;
                    }
                }
            }
        }
        #endregion
    }
}
