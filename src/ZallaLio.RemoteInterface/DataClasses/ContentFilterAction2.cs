using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Summary description for ContentFilterAction2.
    /// </summary>
    [Serializable]
    public class ContentFilterAction2
    {
        public ContentFilterActionType type = ContentFilterActionType.None;
        public string argument = "";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">The string presentation of the type of action to take when the filter hits</param>
        /// <param name="argument">The string presentation of the argument unique to the action (usually a folder or address)</param>
        public ContentFilterAction2(string type, string argument)
        {
            // Parsing ignores case and throws ArgumentException for a name that is not in
            // ContentFilterActionType.
            this.type = GetContentFilterActionType(type);
            this.argument = argument;
        }

        public static ContentFilterActionType GetContentFilterActionType(string typeStr)
        {
            // A numeric string parses too, even if no member has that value.
            return (ContentFilterActionType)Enum.Parse(typeof(ContentFilterActionType), typeStr, true);
        }

    	public ContentFilterActionType ActionType { get { return type; } set { type = value; } }
    	public string Argument { get { return argument; } set { argument = value; } }
    }
}
