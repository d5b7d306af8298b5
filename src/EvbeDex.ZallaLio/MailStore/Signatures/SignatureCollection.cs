/*
 * Holds the configured signatures in a list guarded by a private lock object, so the accessors and
 * the add, update and remove methods can be called from several threads. Signatures are found by
 * GUID, compared after trimming and lower-casing. Searches run from the end of the list, so the
 * most recently added match wins. SaveToXml writes a snapshot of the list inside a Signatures
 * element. LoadFromXml builds a new collection by handing each signature element to
 * SignatureConfig.LoadFromXml.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Data.SqlTypes;

using ZallaLio.Config.Signatures;

namespace EvbeDex.ZallaLio.MailStore.Signatures
{
    /// <summary>
    /// Collection for signatures
    /// </summary>
    public class SignatureCollection
    {
        /// <summary>
        /// Gets all signatures the collection currently contains
        /// </summary>
        public SignatureConfig[] Signatures
        {
            get
            {
                lock (signatureListLockObj)
                {
                    // Returns a copy, so callers can enumerate it while other threads change the
                    // list.
                    return signatureList.ToArray();
                }
            }
        }
        /// <summary>
        /// Kept in insertion order; GUIDs are not checked for uniqueness when a signature is added.
        /// </summary>
        List<SignatureConfig> signatureList = new List<SignatureConfig>();
        object signatureListLockObj = new object();

        /// <summary>
        /// Gets the current number of signatures actively in the collection
        /// </summary>
        public int Count
        {
            get
            {
                lock (signatureListLockObj)
                {
                    return signatureList.Count;
                }
            }
        }

        /// <summary>
        /// Gets a signature from the collection by its guid
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public SignatureConfig GetSignature(string guid)
        {
            lock (signatureListLockObj)
            {
                // Trimmed and lower-cased, so "ABC " matches "abc". Returns null when no entry
                // matches.
                string lcGUID = guid.Trim().ToLowerInvariant();
                for (int i = signatureList.Count - 1; i >= 0; i--)
                {
                    if (lcGUID == signatureList[i].guid.Trim().ToLowerInvariant())
                    {
                        return signatureList[i];
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Adds a signature in the collection
        /// </summary>
        /// <param name="signature"></param>
        public void AddSignature(SignatureConfig signature)
        {
            lock (signatureListLockObj)
            {
                // An empty GUID is replaced with a new one written as 32 hex digits without
                // hyphens, so the signature can later be found by GetSignature, UpdateSignature
                // and RemoveSignature.
                if (signature.guid.Length == 0)
                    signature.guid = Guid.NewGuid().ToString("N");
                signatureList.Add(signature);
            }
        }

        /// <summary>
        /// Updates an signature in the collection
        /// </summary>
        /// <param name="signature"></param>
        public void UpdateSignature(SignatureConfig signature)
        {
            lock (signatureListLockObj)
            {
                // Replaces the last entry whose GUID matches; when none matches, the call does
                // nothing and does not add the signature.
                string lcGUID = signature.guid.Trim().ToLowerInvariant();
                for (int i = signatureList.Count - 1; i >= 0; i--)
                {
                    if (lcGUID == signatureList[i].guid.Trim().ToLowerInvariant())
                    {
                        signatureList[i] = signature;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes an signature in the collection
        /// </summary>
        /// <param name="guid"></param>
        public void RemoveSignature(string guid)
        {
            lock (signatureListLockObj)
            {
                string lcGUID = guid.Trim().ToLowerInvariant();
                // Only the last matching entry is removed; earlier duplicates stay in the list.
                for (int i = signatureList.Count - 1; i >= 0; i--)
                {
                    if (lcGUID == signatureList[i].guid.Trim().ToLowerInvariant())
                    {
                        signatureList.RemoveAt(i);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Saves the list of signatures to the xml writer
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void SaveToXml(System.Xml.XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("Signatures");
            // Iterates the snapshot from Signatures, so the lock is not held while each signature
            // writes itself.
            foreach (SignatureConfig sig in this.Signatures)
            {
                sig.SaveToXml(xmlWriter);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Loads signatures from the xml reader
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        public static SignatureCollection LoadFromXml(XmlTextReader xmlReader)
        {
            SignatureCollection col = new SignatureCollection();

            // Reads until the closing Signatures element, so the reader should already be
            // positioned inside it; elements other than signature are skipped.
            while (xmlReader.Read())
            {
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "signatures")
                {
                    break;
                }
                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    string element = xmlReader.Name.ToLowerInvariant();
                    switch (element)
                    {
                        case "signature":
                            // Parsing each signature is left to SignatureConfig; a null result is
                            // dropped and the rest still load, and AddSignature gives any loaded
                            // signature with an empty GUID a new one.
                            SignatureConfig sig = SignatureConfig.LoadFromXml(xmlReader);
                            if (sig != null)
                            {
                                col.AddSignature(sig);
                            }
                            break;
                    }
                }
            }

            return col;
        }
    }
}
