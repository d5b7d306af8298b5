using System;

namespace ZallaLio.RemoteInterface.DataClasses
{

    /// <summary>
    /// Class contains information about an auto clean setting of a folder
    /// </summary>
    [Serializable]
    public class AutoCleanSetting
    {
        public string FolderName = "";
        public bool Enabled = false;
        public int ProcessThresholdMB = 10;
        public int ProcessGoalMB = 5;

        /// <summary>
        /// Constructor for creating a folder auto clean setting
        /// </summary>
        /// <param name="_folderName">The name of the folder to auto clean (null if this is an IMAP shared folder)</param>
        /// <param name="_enabled">Whether auto cleaning is enabled for this folder</param>
        /// <param name="_processThresholdMB">Size in megabytes when the auto cleaning process should run</param>
        /// <param name="_processGoalMB">Desired size in megabytes to keep the folder cleaned or resized to</param>
        public AutoCleanSetting(string _folderName, bool _enabled, int _processThresholdMB, int _processGoalMB)
        {
            // The folder name is stored as given, so it may be null for an IMAP shared folder. The
            // field initializers above never survive, because this constructor overwrites all four
            // values.
            FolderName = _folderName;
            Enabled = _enabled;
            // Both sizes are in megabytes and are stored without any check against each other.
            ProcessThresholdMB = _processThresholdMB;
            ProcessGoalMB = _processGoalMB;
        }
    }//end class AutoCleanSetting
}
