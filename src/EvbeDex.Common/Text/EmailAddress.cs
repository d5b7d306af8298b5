namespace EvbeDex.Common.Text
{
    /// <summary>
    /// One address of an address list, with the display name written before it ("" when none).
    /// </summary>
    public class EmailAddress
    {
        public EmailAddress(string name, string address)
        {
            Name = name ?? string.Empty;
            Address = address;
        }

        public string Name { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// The address as a header writes it: "Name" &lt;address&gt;, or the bare address.
        /// </summary>
        public string Format
        {
            get { return Name.Length > 0 ? "\"" + Name + "\" <" + Address + ">" : Address; }
        }

        /// <summary>
        /// The display name ("" when none).
        /// </summary>
        public string FriendlyName
        {
            get { return Name; }
        }

        /// <summary>
        /// The address always in angle brackets: "Name" &lt;address&gt;, or &lt;address&gt;.
        /// </summary>
        public string FormatWithBrackets
        {
            get { return Name.Length > 0 ? Format : "<" + Address + ">"; }
        }

        /// <summary>
        /// <see cref="FormatWithBrackets"/> with a non-ASCII display name written as encoded-words
        /// in the code page.
        /// </summary>
        public string FormatWithBracketsEncoded(int codePage)
        {
            if (Name.Length == 0 || Encoder.IsAscii(Name))
                return FormatWithBrackets;
            return Encoder.EncodeHeaderString(Name, codePage, "").text + " <" + Address + ">";
        }

        /// <summary>
        /// The display name, or the address when there is none.
        /// </summary>
        public string FriendlyIfPossible
        {
            get { return Name.Length > 0 ? Name : Address; }
        }
    }
}
