using System;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// The service's remoting object for mail data. Only the shared mail store reference is here
    /// so far; the IMail members come with the Mail object's own issue.
    /// </summary>
    public class Mail : MarshalByRefObject
    {
        /// <summary>
        /// The service's one mail store, shared with the Servers object.
        /// </summary>
        public static Mailman mailman = Mailman.Get();
    }
}
