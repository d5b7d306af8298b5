using System;
using System.Security.Cryptography;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Tests.Servers;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace ZallaLio.Tests.Remoting
{
    [Collection("Servers")]
    public class MailSessionTests
    {
        private readonly string email = "paul@" + ServerStore.Domain;

        public MailSessionTests(ServerStore store)
        {
        }

        // What the web does: the key is the characters of InitializeSession's base64, and the
        // login's bytes are encrypted with a cipher drawn from new Random(key.GetHashCode()).
        internal static UserData Login(Mail mail, string user, string password)
        {
            string sessionStr = mail.InitializeSession();
            string key = "";
            foreach (byte b in Convert.FromBase64String(sessionStr))
                key += (char)b;
            return mail.Login(sessionStr, Encrypt(key, user), Encrypt(key, password), true, false);
        }

        internal static byte[] Encrypt(string key, string text)
        {
            Random rnd = new Random(key.GetHashCode());
            byte[] k = new byte[32], iv = new byte[16], data = new byte[text.Length];
            rnd.NextBytes(k);
            rnd.NextBytes(iv);
            for (int i = 0; i < text.Length; i++)
                data[i] = (byte)text[i];
            using (RijndaelManaged rijndael = new RijndaelManaged())
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor(k, iv))
                return encryptor.TransformFinalBlock(data, 0, data.Length);
        }

        [Fact]
        public void RightPasswordGivesASessionTheServiceAccepts()
        {
            Mail mail = new Mail();
            UserData user = Login(mail, email, "paul-pw");

            Assert.Equal(email, user.EmailAddress);
            Assert.False(user.securityFlags.IsDomainAdmin);
            Assert.Equal("paul Example", mail.GetUser(user.sessionStr, email).fullName);
        }

        [Fact]
        public void WrongPasswordIsRefusedAndGivesNoSession()
        {
            Mail mail = new Mail();
            UserData user = Login(mail, email, "not-the-password");

            Assert.True(user == UserData.Empty);
            Assert.Throws<SessionTimeOutException>(() => mail.GetUser(user.sessionStr, email));
        }

        [Fact]
        public void SpoolTakesOnlyAValidSession()
        {
            // The service's spool object (src/EvbeDex.ZallaLio); RenbeRix's client bears the same name.
            ISpool spool = (ISpool)Activator.CreateInstance(typeof(Mail).Assembly.GetType("EvbeDex.ZallaLio.Remoting.RemoteSpool", true));
            spool.GetSpoolMessageCount(Login(new Mail(), email, "paul-pw").sessionStr, false);
            Assert.Throws<SessionTimeOutException>(() => spool.GetSpoolMessageCount("not-a-session", false));
        }
    }
}
