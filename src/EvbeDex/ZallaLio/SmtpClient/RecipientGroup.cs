/*
 * Groups recipients under one lowercase domain and resolves mail-exchanger records for that domain
 * on demand; each read of MxRecords or ARecords performs a fresh lookup through MXLookup rather
 * than reusing an earlier result.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Net.Mail;

using EvbeDex.DNS;

#endregion Namespaces

namespace EvbeDex.ZallaLio.SmtpClient
{
    public class RecipientGroup
    {
        #region Properties

        public MXRecord[] MxRecords
        {
            get
            {
                return MXLookup.Lookup(domain);
            }
        }

        public MXRecord[] ARecords
        {
            get
            {
                return MXLookup.LookupFromARecord(domain);
            }
        }

        #endregion Properties
        #region Internal Variables

        public List<Recipient> recipientList = new List<Recipient>();
        public string domain = "";

        #endregion Internal Variables

        #region Constructors

        /// <summary>
        /// Lowercasing makes domains differing only in case compare equal; a null domain throws
        /// here.
        /// </summary>
        public RecipientGroup(string domain)
        {
            this.domain = domain.ToLowerInvariant();
        }

        #endregion Constructors
    }
}
