using System;

namespace EvbeDex.ZallaLio.GroupFileAccess
{
    /// <summary>
    /// Thrown when the group file is determined to be corrupt
    /// </summary>
    public class GroupFileCorruptException : Exception
    {
        /// <summary>
        /// Thrown when the group file is determined to be corrupt
        /// </summary>
        /// <param name="filePath">The path of the corrupt group file</param>
        public GroupFileCorruptException(string filePath)
          : base("The group file " + filePath + " is corrupt")
        {
        }
    }
}
