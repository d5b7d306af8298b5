namespace EvbeDex.ZallaLio.MailStore
{
    using System.Collections;

    /// <summary>
    ///     The LdapGroup
    /// </summary>
    public class LdapGroup
    {
        private bool m_default;

        private string m_uid;

        private string m_name;

        private string m_password;

        private ArrayList m_domains;

        private string m_comment;

        /// <summary>
        ///     Initializes a new instance of the <see cref="LdapGroup" /> class.
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <param name="domains"></param>
        /// <param name="comment"></param>
        public LdapGroup(string uid, string name, string password, Domain[] domains, string comment)
        {
            this.m_uid = uid;
            this.m_name = name;
            this.m_password = password;
            this.m_domains = new ArrayList();
            // AddRange copies the elements into a new list, so later changes to the caller's array
            // do not alter the group; a null array throws here.
            this.m_domains.AddRange(domains);
            this.m_comment = comment;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LdapGroup" /> class.
        /// </summary>
        public LdapGroup()
        {
            this.m_domains = new ArrayList();
        }

        /// <summary>
        ///     Gets or sets a value indicating whether Default
        /// </summary>
        public bool Default
        {
            get
            {
                return this.m_default;
            }

            set
            {
                this.m_default = value;
            }
        }

        /// <summary>
        ///     Gets or sets UniqueID
        /// </summary>
        public string UniqueID
        {
            get
            {
                return this.m_uid;
            }

            set
            {
                this.m_uid = value;
            }
        }

        /// <summary>
        ///     Gets or sets Name
        /// </summary>
        public string Name
        {
            get
            {
                return this.m_name;
            }

            set
            {
                this.m_name = value;
            }
        }

        /// <summary>
        ///     Gets or sets Password
        /// </summary>
        public string Password
        {
            get
            {
                return this.m_password;
            }

            set
            {
                this.m_password = value;
            }
        }

        /// <summary>
        ///     Gets or sets Comment
        /// </summary>
        public string Comment
        {
            get
            {
                return this.m_comment;
            }

            set
            {
                this.m_comment = value;
            }
        }

        /// <summary>
        ///     Gets or sets Domains
        /// </summary>
        public Domain[] Domains
        {
            get
            {
                // Returns a fresh array each time, so editing the result does not change the
                // group; use the setter or RemoveDomain instead.
                return this.m_domains.ToArray(typeof(Domain)) as Domain[];
            }

            set
            {
                // Replacing the list rather than clearing it keeps earlier arrays returned by the
                // getter unaffected.
                this.m_domains = new ArrayList();
                this.m_domains.AddRange(value);
            }
        }

        /// <summary>
        /// The remove domain.
        /// </summary>
        /// <param name="index">The index.</param>
        public void RemoveDomain(int index)
        {
            // Out-of-range indexes, negative or past the end, are ignored silently instead of
            // throwing.
            if (this.m_domains.Count > index && index >= 0)
            {
                this.m_domains.RemoveAt(index);
            }
        }
    }
}
