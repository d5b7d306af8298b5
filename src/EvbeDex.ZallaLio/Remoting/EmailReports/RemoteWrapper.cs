using System;

namespace EvbeDex.ZallaLio.Remoting.EmailReports
{
    /// <summary>
    /// Gives the report queries, which run inside the service, the service's own Mail and Servers
    /// objects. passStr is made fresh for each process and RemoteSecurity takes it as a valid
    /// session.
    /// </summary>
    public static class RemoteWrapper
    {
        public static readonly string passStr = Guid.NewGuid().ToString("N");

        private static Mail mail = null;
        private static Servers servers = null;

        public static Mail remMail
        {
            get
            {
                if (mail == null)
                    mail = new Mail();
                return mail;
            }
        }

        public static Servers remServers
        {
            get
            {
                if (servers == null)
                    servers = new Servers();
                return servers;
            }
        }
    }
}
