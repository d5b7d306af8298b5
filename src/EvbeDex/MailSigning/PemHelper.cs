using System;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.MailSigning
{
    /// <summary>
    /// Converts RSA keys to and from PEM text: private keys as PKCS#1 ("RSA PRIVATE KEY", PKCS#8
    /// "PRIVATE KEY" is also read), public keys as SubjectPublicKeyInfo ("PUBLIC KEY", PKCS#1
    /// "RSA PUBLIC KEY" is also read). The public key's base64 is what a DKIM DNS record holds.
    /// </summary>
    public static class PemHelper
    {
        // 1.2.840.113549.1.1.1 rsaEncryption
        private static readonly byte[] RsaEncryptionOid = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x01 };

        public static RSACryptoServiceProvider GetPrivateRsaKeyFromPem(string pem)
        {
            byte[] der = DecodePem(pem);
            int pos = 0;
            byte[] sequence = Der.Read(der, ref pos, Der.Sequence);

            // PKCS#8 wraps the PKCS#1 key: version, algorithm, then an octet string.
            int inner = 0;
            Der.Read(sequence, ref inner, Der.Integer);
            if (inner < sequence.Length && sequence[inner] == Der.Sequence)
            {
                Der.Read(sequence, ref inner, Der.Sequence);
                byte[] pkcs1 = Der.Read(sequence, ref inner, Der.OctetString);
                pos = 0;
                sequence = Der.Read(pkcs1, ref pos, Der.Sequence);
                inner = 0;
                Der.Read(sequence, ref inner, Der.Integer);
            }

            RSAParameters p = new RSAParameters();
            p.Modulus = Der.ReadUnsigned(sequence, ref inner);
            p.Exponent = Der.ReadUnsigned(sequence, ref inner);
            int n = p.Modulus.Length, half = (n + 1) / 2;
            p.D = Der.Fit(Der.ReadUnsigned(sequence, ref inner), n);
            p.P = Der.Fit(Der.ReadUnsigned(sequence, ref inner), half);
            p.Q = Der.Fit(Der.ReadUnsigned(sequence, ref inner), half);
            p.DP = Der.Fit(Der.ReadUnsigned(sequence, ref inner), half);
            p.DQ = Der.Fit(Der.ReadUnsigned(sequence, ref inner), half);
            p.InverseQ = Der.Fit(Der.ReadUnsigned(sequence, ref inner), half);

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(p);
            return rsa;
        }

        public static RSACryptoServiceProvider GetPublicRsaKeyFromPem(string pem)
        {
            return GetPublicRsaKeyFromDer(DecodePem(pem));
        }

        /// <summary>
        /// Reads a SubjectPublicKeyInfo or a PKCS#1 RSAPublicKey.
        /// </summary>
        internal static RSACryptoServiceProvider GetPublicRsaKeyFromDer(byte[] der)
        {
            int pos = 0;
            byte[] sequence = Der.Read(der, ref pos, Der.Sequence);
            int inner = 0;
            if (sequence.Length > 0 && sequence[0] == Der.Sequence)
            {
                Der.Read(sequence, ref inner, Der.Sequence);
                byte[] bits = Der.Read(sequence, ref inner, Der.BitString);
                pos = 1; // unused-bits byte
                sequence = Der.Read(bits, ref pos, Der.Sequence);
                inner = 0;
            }

            RSAParameters p = new RSAParameters();
            p.Modulus = Der.ReadUnsigned(sequence, ref inner);
            p.Exponent = Der.ReadUnsigned(sequence, ref inner);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.ImportParameters(p);
            return rsa;
        }

        public static string GetPemFromPrivateRsaKey(RSACryptoServiceProvider rsa)
        {
            RSAParameters p = rsa.ExportParameters(true);
            byte[] der = Der.Write(Der.Sequence,
                Der.WriteUnsigned(new byte[] { 0 }),
                Der.WriteUnsigned(p.Modulus), Der.WriteUnsigned(p.Exponent), Der.WriteUnsigned(p.D),
                Der.WriteUnsigned(p.P), Der.WriteUnsigned(p.Q), Der.WriteUnsigned(p.DP),
                Der.WriteUnsigned(p.DQ), Der.WriteUnsigned(p.InverseQ));
            return EncodePem("RSA PRIVATE KEY", der);
        }

        public static string GetPemFromPublicRsaKey(RSACryptoServiceProvider rsa)
        {
            return EncodePem("PUBLIC KEY", GetPublicKeyDer(rsa));
        }

        internal static byte[] GetPublicKeyDer(RSACryptoServiceProvider rsa)
        {
            RSAParameters p = rsa.ExportParameters(false);
            byte[] rsaPublicKey = Der.Write(Der.Sequence, Der.WriteUnsigned(p.Modulus), Der.WriteUnsigned(p.Exponent));
            byte[] algorithm = Der.Write(Der.Sequence, Der.Write(Der.ObjectId, RsaEncryptionOid), Der.Write(Der.Null));
            return Der.Write(Der.Sequence, algorithm, Der.Write(Der.BitString, new byte[] { 0 }, rsaPublicKey));
        }

        private static byte[] DecodePem(string pem)
        {
            StringBuilder base64 = new StringBuilder();
            foreach (string line in pem.Replace("\r", "").Split('\n'))
            {
                string trimmed = line.Trim();
                if (trimmed.Length > 0 && !trimmed.StartsWith("-----"))
                    base64.Append(trimmed);
            }
            return Convert.FromBase64String(base64.ToString());
        }

        private static string EncodePem(string label, byte[] der)
        {
            string base64 = Convert.ToBase64String(der);
            StringBuilder pem = new StringBuilder();
            pem.Append("-----BEGIN ").Append(label).Append("-----\r\n");
            for (int i = 0; i < base64.Length; i += 64)
                pem.Append(base64.Substring(i, Math.Min(64, base64.Length - i))).Append("\r\n");
            pem.Append("-----END ").Append(label).Append("-----");
            return pem.ToString();
        }
    }
}
