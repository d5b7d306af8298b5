using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// A server-wide or domain specific variable used for templates
    /// </summary>
    [Serializable]
    public class CustomVariableData
    {
        /// <summary>
        /// The name of the variable
        /// </summary>
        public string name = "";
        /// <summary>
        /// The value of the variable
        /// </summary>
        public string val = "";

        /// <summary>
        /// Creates a new CustomVariableData.
        /// </summary>
        public CustomVariableData()
        {
        }

        /// <summary>
        /// Creates a new CustomVariableData.
        /// </summary>
        /// <param name="name">The name of the custom variable</param>
        /// <param name="val">The value of the variable</param>
        public CustomVariableData(string name, string val)
        {
            // Both values are stored as given, so null is possible with this constructor.
            this.name = name;
            this.val = val;
        }
    }
}
