/*
 * Splits an LDAP/BER identifier byte into class, encoding and application number, or packs those
 * three parts back into one byte. Either way, all four values are fixed once the constructor has
 * run.
 */
using System;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP
{
    internal class ApplicationIdentifier
    {
        private byte _byte;
        private Class _class;
        private Encoding _encoding;
        private LdapApplication _app;

        public ApplicationIdentifier(byte @byte)
        {
            _byte = @byte;

            // Bits 7–6 hold the class, bit 5 the encoding and bits 4–0 the application, so 0x63
            // (0110 0011) gives class 1, encoding 1 and application 3.
            _class = (Class)((@byte >> 6) & 0x03);
            _encoding = (Encoding)((@byte >> 5) & 0x01);
            _app = (LdapApplication)(@byte & 0x1F);
        }

        public ApplicationIdentifier(Class @class, Encoding encoding, LdapApplication application)
        {
            // The parts are added rather than masked, so application must be below 32 and class
            // below 4, or the fields run into each other.
            _byte = (byte)(((int)@class << 6) + ((int)encoding << 5) + ((int)application));
            _class = @class;
            _encoding = encoding;
            _app = application;
        }

        #region Properties

        public byte Byte { get { return _byte; } }
        public Class BerClass { get { return _class; } }
        public Encoding BerEncoding { get { return _encoding; } }
        public LdapApplication Application { get { return _app; } }

        #endregion
	}
}
