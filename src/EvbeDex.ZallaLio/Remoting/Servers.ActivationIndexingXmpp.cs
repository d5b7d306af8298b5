namespace EvbeDex.ZallaLio.Remoting
{
    using System;

    using License = EvbeDex.LicensingEx.License;

    public partial class Servers
    {
        /// <summary>
        /// The signature and methods come from the licence read from the stored activation string,
        /// like GetLicenseInfo.
        /// </summary>
        public string GetActivationSignature()
        {
            return new License(Mail.mailman.settings.Activation).ActivationSignature;
        }

        public string GetActivationStringMethod()
        {
            return new License(Mail.mailman.settings.Activation).EncryptedActivationKeyMethod;
        }

        public string GetActivationSignatureMethod()
        {
            return new License(Mail.mailman.settings.Activation).ActivationSignatureMethod;
        }

        /// <summary>
        /// This service runs no indexing server (MailServer starts none), so it is never running
        /// and cannot be started or stopped.
        /// </summary>
        public bool IsIndexingRunning()
        {
            return false;
        }

        public void StartIndexingServer()
        {
            throw new InvalidOperationException("This mail service has no indexing server.");
        }

        public void StopIndexingServer()
        {
            throw new InvalidOperationException("This mail service has no indexing server.");
        }

        /// <summary>
        /// Chat runs in the separate instant-messaging server (RemoteIM), not in this service, so
        /// no XMPP server runs here and there is no XMPP user to disconnect.
        /// </summary>
        public bool IsXMPPRunning()
        {
            return false;
        }

        public void DisconnectXmppUser(string ip)
        {
            throw new InvalidOperationException("This mail service has no XMPP server.");
        }
    }
}
