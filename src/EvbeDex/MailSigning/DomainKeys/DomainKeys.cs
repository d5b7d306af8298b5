using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.MailSigning.DomainKeys
{
    /// <summary>
    /// Signs messages with DomainKeys and verifies DomainKeys signatures (RFC 4870: rsa-sha1
    /// over the header fields below the signature and the body).
    /// </summary>
    public class DomainKeys
    {
        public static event MailSigningLogDelegate logEvent;

        /// <summary>
        /// Signs the whole message (its line ends are made CRLF), as the signature field will be
        /// put above all its header fields. Returns false when it cannot be signed.
        /// </summary>
        public static bool TryGetSignature(ref string message, DomainKeySignatureField field, RSACryptoServiceProvider rsa)
        {
            try
            {
                message = MessageText.NormalizeLineEnds(message);
                MessageText text = new MessageText(message);
                string data = SignedData(text.Fields, text, field.canonicalizationAlgorithm);
                field.signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(data), "SHA1"));
                return true;
            }
            catch (Exception ex)
            {
                Log("DomainKeys signing for " + field.domain + " failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks the message's first DomainKey-Signature against the signer's key in DNS.
        /// </summary>
        public static VerificationResult VerifySignature(ref string message)
        {
            try
            {
                message = MessageText.NormalizeLineEnds(message);
                MessageText text = new MessageText(message);
                int index = text.Fields.FindIndex(f => MessageText.NameOf(f).Equals("DomainKey-Signature", StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    return VerificationResult.NotSigned;

                Dictionary<string, string> tags = TagList.Parse(MessageText.ValueOf(text.Fields[index]));
                string a, b, d, s, c, h;
                if (!tags.TryGetValue("b", out b) || !tags.TryGetValue("d", out d) || !tags.TryGetValue("s", out s))
                    return VerificationResult.InvalidSignatureFormat;
                if (tags.TryGetValue("a", out a) && !a.Equals("rsa-sha1", StringComparison.OrdinalIgnoreCase))
                    return VerificationResult.InvalidSignatureFormat;
                CanonicalizationAlgorithm canon = tags.TryGetValue("c", out c) && c.Equals("nofws", StringComparison.OrdinalIgnoreCase)
                    ? CanonicalizationAlgorithm.NoWhiteSpacePolicies : CanonicalizationAlgorithm.SimplePolicies;

                List<string> fields = text.Fields.GetRange(index + 1, text.Fields.Count - index - 1);
                if (tags.TryGetValue("h", out h))
                {
                    List<string> names = new List<string>(TagList.RemoveWhiteSpace(h).ToLowerInvariant().Split(':'));
                    fields = fields.FindAll(f => names.Contains(MessageText.NameOf(f).ToLowerInvariant()));
                }

                byte[] signature;
                try
                {
                    signature = Convert.FromBase64String(TagList.RemoveWhiteSpace(b));
                }
                catch (FormatException)
                {
                    return VerificationResult.InvalidSignature;
                }

                VerificationResult failure;
                RSACryptoServiceProvider rsa = PublicKeyLookup.Get(s, d, out failure);
                if (rsa == null)
                    return failure;

                string data = SignedData(fields, text, canon);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(data), "SHA1", signature) ? VerificationResult.Pass : VerificationResult.Fail;
            }
            catch (Exception ex)
            {
                Log("DomainKeys verification failed: " + ex.Message);
                return VerificationResult.InvalidSignatureFormat;
            }
        }

        /// <summary>
        /// The header fields, an empty line and the body without trailing empty lines; "nofws"
        /// drops all whitespace within lines and unfolds the header fields.
        /// </summary>
        private static string SignedData(List<string> fields, MessageText text, CanonicalizationAlgorithm canon)
        {
            bool nofws = canon != CanonicalizationAlgorithm.SimplePolicies;
            StringBuilder data = new StringBuilder();
            foreach (string field in fields)
                data.Append(nofws ? TagList.RemoveWhiteSpace(field) : field).Append("\r\n");
            data.Append("\r\n");
            List<string> lines = text.BodyLines();
            if (nofws)
            {
                for (int i = 0; i < lines.Count; i++)
                    lines[i] = TagList.RemoveWhiteSpace(lines[i]);
                while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                    lines.RemoveAt(lines.Count - 1);
            }
            foreach (string line in lines)
                data.Append(line).Append("\r\n");
            return data.ToString();
        }

        private static void Log(string text)
        {
            MailSigningLogDelegate handler = logEvent;
            if (handler != null)
                handler(text);
        }
    }
}
