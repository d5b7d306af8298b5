using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses
{
    /// <summary>
    /// The outcome of a temporary password change: the password and when it expires.
    /// </summary>
    [Serializable]
    public class TemporaryPasswordData
    {
        public bool Success;
        public string TemporaryPassword = "";
        public DateTime TemporaryPasswordExpUtc = DateTime.MinValue;
    }
}
