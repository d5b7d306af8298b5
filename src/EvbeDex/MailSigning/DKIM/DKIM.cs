using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace EvbeDex.MailSigning.DKIM
{
    /// <summary>
    /// Signs messages with DKIM and verifies DKIM signatures (RFC 6376, RSA keys).
    /// </summary>
    public class DKIM
    {
        public static event MailSigningLogDelegate logEvent;

        // Trace fields change in transit, so they are never signed.
        private static readonly string[] NeverSigned = { "dkim-signature", "domainkey-signature", "return-path", "received" };

        /// <summary>
        /// Signs the message (its line ends are made CRLF) and fills in the field's values.
        /// Returns false when the message cannot be signed.
        /// </summary>
        public static bool TryGetSignature(ref string message, DkimSignatureField field, RSACryptoServiceProvider rsa, MessageSigningArgs args)
        {
            try
            {
                message = MessageText.NormalizeLineEnds(message);
                MessageText text = new MessageText(message);

                field.signedHeaders = ChooseHeaders(text, args ?? new MessageSigningArgs());
                field.timestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                field.bodyHash = Convert.ToBase64String(Hash(field.hashAlgorithm, CanonicalBody(text, field.canonicalizationAlgorithm_Body, -1)));

                string data = SignedData(text, field.signedHeaders, field.GetUnsignedHeaderString(), field.canonicalizationAlgorithm_Header);
                field.signature = Convert.ToBase64String(rsa.SignData(Encoding.UTF8.GetBytes(data), HashName(field.hashAlgorithm)));
                return true;
            }
            catch (Exception ex)
            {
                Log("DKIM signing for " + field.domain + " failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks the message's DKIM signatures against the signers' keys in DNS; Pass when one
        /// holds.
        /// </summary>
        public static VerificationResult VerifySignature(ref string message)
        {
            message = MessageText.NormalizeLineEnds(message);
            MessageText text = new MessageText(message);

            VerificationResult first = VerificationResult.NotSigned;
            foreach (string header in text.Fields)
            {
                if (!MessageText.NameOf(header).Equals("DKIM-Signature", StringComparison.OrdinalIgnoreCase))
                    continue;
                VerificationResult result;
                try
                {
                    result = Verify(text, header);
                }
                catch (Exception ex)
                {
                    Log("DKIM verification failed: " + ex.Message);
                    result = VerificationResult.InvalidSignatureFormat;
                }
                if (result == VerificationResult.Pass)
                    return result;
                if (first == VerificationResult.NotSigned)
                    first = result;
            }
            return first;
        }

        private static VerificationResult Verify(MessageText text, string header)
        {
            Dictionary<string, string> tags = TagList.Parse(MessageText.ValueOf(header));
            foreach (string required in new[] { "v", "a", "b", "bh", "d", "h", "s" })
            {
                if (!tags.ContainsKey(required))
                    return VerificationResult.InvalidSignatureFormat;
            }

            HashAlgorithm hash;
            string algorithm = tags["a"].ToLowerInvariant();
            if (algorithm == "rsa-sha256")
                hash = HashAlgorithm.Sha256;
            else if (algorithm == "rsa-sha1")
                hash = HashAlgorithm.Sha1;
            else
                return VerificationResult.InvalidSignatureFormat;

            string c;
            string[] canon = (tags.TryGetValue("c", out c) ? c : "simple/simple").ToLowerInvariant().Split('/');
            CanonicalizationAlgorithm headerCanon = canon[0] == "relaxed" ? CanonicalizationAlgorithm.RelaxedPolicies : CanonicalizationAlgorithm.SimplePolicies;
            CanonicalizationAlgorithm bodyCanon = canon.Length > 1 && canon[1] == "relaxed" ? CanonicalizationAlgorithm.RelaxedPolicies : CanonicalizationAlgorithm.SimplePolicies;

            string[] signedHeaders = TagList.RemoveWhiteSpace(tags["h"]).Split(':');
            if (Array.FindIndex(signedHeaders, h => h.Equals("from", StringComparison.OrdinalIgnoreCase)) < 0)
                return VerificationResult.PolicyComplianceFail;

            string l;
            long length = -1;
            if (tags.TryGetValue("l", out l) && !long.TryParse(l, out length))
                return VerificationResult.InvalidSignatureFormat;

            string bodyHash = Convert.ToBase64String(Hash(hash, CanonicalBody(text, bodyCanon, length)));
            if (bodyHash != TagList.RemoveWhiteSpace(tags["bh"]))
                return VerificationResult.Fail;

            byte[] signature;
            try
            {
                signature = Convert.FromBase64String(TagList.RemoveWhiteSpace(tags["b"]));
            }
            catch (FormatException)
            {
                return VerificationResult.InvalidSignature;
            }

            VerificationResult failure;
            RSACryptoServiceProvider rsa = PublicKeyLookup.Get(tags["s"], tags["d"], out failure);
            if (rsa == null)
                return failure;

            string data = SignedData(text, signedHeaders, TagList.EmptySignatureValue(header), headerCanon);
            return rsa.VerifyData(Encoding.UTF8.GetBytes(data), HashName(hash), signature) ? VerificationResult.Pass : VerificationResult.Fail;
        }

        /// <summary>
        /// The names of the header fields to sign, as the options say; From is always among them.
        /// </summary>
        private static string[] ChooseHeaders(MessageText text, MessageSigningArgs args)
        {
            List<string> specified = new List<string>();
            foreach (string name in args.specifiedHeaders ?? new string[0])
            {
                if (name.Trim().Length > 0)
                    specified.Add(name.Trim().ToLowerInvariant());
            }

            List<string> chosen = new List<string>();
            if (args.headerOption == MessageSigningHeaderOptions.Specified)
            {
                foreach (string name in specified)
                {
                    if (!chosen.Contains(name) && text.Fields.Exists(f => MessageText.NameOf(f).Equals(name, StringComparison.OrdinalIgnoreCase)))
                        chosen.Add(name);
                }
            }
            else
            {
                foreach (string field in text.Fields)
                {
                    string name = MessageText.NameOf(field).ToLowerInvariant();
                    if (Array.IndexOf(NeverSigned, name) >= 0)
                        continue;
                    if (args.headerOption == MessageSigningHeaderOptions.AllNotSpecified && specified.Contains(name))
                        continue;
                    if (args.headerOption == MessageSigningHeaderOptions.All || !chosen.Contains(name))
                        chosen.Add(name);
                }
            }
            if (!chosen.Contains("from"))
                chosen.Insert(0, "from");
            return chosen.ToArray();
        }

        /// <summary>
        /// The signed header fields, each taken from the bottom up once per listing, then the
        /// signature field itself without its final line end.
        /// </summary>
        private static string SignedData(MessageText text, string[] signedHeaders, string signatureField, CanonicalizationAlgorithm canon)
        {
            StringBuilder data = new StringBuilder();
            Dictionary<string, int> used = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in signedHeaders)
            {
                int skip;
                used.TryGetValue(name, out skip);
                used[name] = skip + 1;
                for (int i = text.Fields.Count - 1; i >= 0; i--)
                {
                    if (!MessageText.NameOf(text.Fields[i]).Equals(name, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (skip-- > 0)
                        continue;
                    data.Append(CanonicalHeader(text.Fields[i], canon)).Append("\r\n");
                    break;
                }
            }
            data.Append(CanonicalHeader(signatureField, canon));
            return data.ToString();
        }

        private static string CanonicalHeader(string field, CanonicalizationAlgorithm canon)
        {
            if (canon == CanonicalizationAlgorithm.SimplePolicies)
                return field;
            string value = MessageText.CompressWhiteSpace(MessageText.ValueOf(field).Replace("\r\n", "")).Trim();
            return MessageText.NameOf(field).ToLowerInvariant() + ":" + value;
        }

        private static byte[] CanonicalBody(MessageText text, CanonicalizationAlgorithm canon, long length)
        {
            List<string> lines = text.BodyLines();
            StringBuilder body = new StringBuilder();
            if (canon == CanonicalizationAlgorithm.SimplePolicies)
            {
                foreach (string line in lines)
                    body.Append(line).Append("\r\n");
                if (lines.Count == 0)
                    body.Append("\r\n");
            }
            else
            {
                for (int i = 0; i < lines.Count; i++)
                    lines[i] = MessageText.CompressWhiteSpace(lines[i]).TrimEnd(' ');
                while (lines.Count > 0 && lines[lines.Count - 1].Length == 0)
                    lines.RemoveAt(lines.Count - 1);
                foreach (string line in lines)
                    body.Append(line).Append("\r\n");
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            if (length >= 0 && length < bytes.Length)
                Array.Resize(ref bytes, (int)length);
            return bytes;
        }

        private static byte[] Hash(HashAlgorithm algorithm, byte[] data)
        {
            using (System.Security.Cryptography.HashAlgorithm hash = algorithm == HashAlgorithm.Sha1 ? (System.Security.Cryptography.HashAlgorithm)SHA1.Create() : SHA256.Create())
                return hash.ComputeHash(data);
        }

        private static string HashName(HashAlgorithm algorithm)
        {
            return algorithm == HashAlgorithm.Sha1 ? "SHA1" : "SHA256";
        }

        private static void Log(string text)
        {
            MailSigningLogDelegate handler = logEvent;
            if (handler != null)
                handler(text);
        }
    }
}
