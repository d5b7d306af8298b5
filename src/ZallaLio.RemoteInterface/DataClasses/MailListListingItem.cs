using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     A representative of a mail list on a mail list listing request
    /// </summary>
    [Serializable]
    public class MailListListingItem
    {
        /// <summary> Is disabled </summary>
        public bool disabled = false;

        /// <summary> Mail list name </summary>
        public string name = "";

        /// <summary> Mail list description </summary>
        public string description = "";

        /// <summary> Mail list moderator </summary>
        public string moderator = "";

        /// <summary>
        ///     Instantiates a new mail list listing item
        /// </summary>
        /// <param name="name"> Mail list name </param>
        /// <param name="description"> Mail list description </param>
        /// <param name="moderator"> Mail list moderator </param>
        /// <param name="disabled"> If true the mail list is disabled </param>
        public MailListListingItem(string name, string description, string moderator, bool disabled)
        {
            // Arguments are stored as given, so passing null replaces the empty-string defaults of
            // the field initializers.
            this.name = name;
            this.description = description;
            this.moderator = moderator;
            // A disabled list is still listed; the flag only marks it, it does not filter it out.
            this.disabled = disabled;
        }

    	public string Name { get { return name; } set { name = value; } }
    }
}
