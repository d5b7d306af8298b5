using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result of the svcServerAdmin calls that return ServerPortResult.
    /// </summary>
    public class ServerPortResult
    {
        [WSD("Unique identifier of the port")]
        public string ID;

        [WSD("Name of the port")]
        public string Name;

        [WSD("POP, SMTP, IMAP, LDAP or SubmissionPort")]
        public string Protocol;

        [WSD("The port number")]
        public int Port;

        [WSD("ssl, tls or empty")]
        public string Encryption;

        [WSD("Path of the certificate")]
        public string CertificatePath;

        [WSD("Description of the port")]
        public string Description;
    }
}
