using System;

namespace ZallaLio.Config.Spam
{
    /// <summary>
    /// Data class to hold information about a spam check and its weight.
    /// </summary>
    [Serializable]
    public class SpamCheck : IComparable
    {
        public bool enabled = false;
        public bool smtpEnabled = false;
        public bool smtpEnabledOut = false;
        /// <summary>
        /// Defaults to 10 when not set.
        /// </summary>
        public int weight = 10;
        public string name = "";
        public string description = "";

        public SpamCheck()
        {
        }

        /// <summary>
        /// Spam check constructor
        /// </summary>
        /// <param name="name">Name of the spam check</param>
        /// <param name="description">Description of what the spam check does</param>
        public SpamCheck(string name, string description)
        {
            this.name = name;
            this.description = description;
        }

        /// <summary>
        /// Returns the name of the spam check
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Compares by name; a null obj throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ToString().CompareTo(obj.ToString());
        }
    }
}
