/*
 * Reads a domain-forwarding XML file into a list of SmartHost entries, one per non-empty
 * domainforwardingblock element. Load walks the document with one forward-only reader. It treats
 * domainforwardingdataset as a container to read into, hands each block to LoadBlock and passes
 * any other non-empty element to SkipSection. Both helpers advance that same reader up to their
 * end tag, so Load resumes after it. Element names are compared in lower case, so tag case does
 * not matter.
 */
using Abderaware.Net.Mime;
using ZallaLio.Config.Smarthost;
using EvbeDex.Common.SimpleLogging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvbeDex.ZallaLio.MailStore
{
    public class DomainForwardingXml
    {
        /// <summary>
        /// Shared by all callers, so concurrent Load calls read their files one at a time.
        /// </summary>
        private static object sfLockObj = new object();

        public static List<SmartHost> Load(string xmlFilePath)
        {
            List<SmartHost> smarthosts = new List<SmartHost>();

            lock (sfLockObj)
            {
                // If the file is missing or malformed, or a block value fails to parse, the
                // exception is swallowed and the hosts read before that point are returned.
                try
                {
                    using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(xmlFilePath))
                    {
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched.
                        reader.XmlResolver = null;
                        while (reader.Read())
                        {
                            // Empty elements such as <domainforwardingblock/> are passed over and
                            // produce no entry.
                            if (reader.NodeType == System.Xml.XmlNodeType.Element && !reader.IsEmptyElement)
                            {
                                switch (reader.Name.ToLowerInvariant())
                                {
                                    case "domainforwardingdataset":
                                        {
                                            break;
                                        }
                                    case "domainforwardingblock":
                                        {
                                            smarthosts.Add(LoadBlock(reader));
                                            break;
                                        }
                                    default:
                                        {
                                            SkipSection(reader, reader.Name.ToLowerInvariant());
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return smarthosts;
        }

        /// <summary>
        /// Reads one block by remembering the last opened element name and assigning each following
        /// text node by that name; e.g.
        /// &lt;Domain&gt;example.com&lt;/Domain&gt;&lt;Domain&gt;example.org&lt;/Domain&gt; gives
        /// DomainsToForward two entries in file order. Each call makes a new random Guid, so
        /// loading the same file twice yields different IDs. Text under unknown elements is
        /// ignored.
        /// </summary>
        private static SmartHost LoadBlock(System.Xml.XmlTextReader reader)
        {
            string current = string.Empty;
            SmartHost sh = new SmartHost
            {
                Guid = Guid.NewGuid().ToString("n"),
                Type = SmartHostType.DomainForward,
                DomainVerifyType = DomainVerficationType.SpecifiedDomains
            };

            List<string> domains = new List<string>();
            while (reader.Read())
            {
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "domainforwardingblock")
                    break;

                if (reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    current = reader.Name;
                }
                else if (reader.NodeType == System.Xml.XmlNodeType.Text)
                {
                    switch (current.ToLowerInvariant())
                    {
                        case "targetaddress":
                            {
                                sh.Address = reader.Value;
                                break;
                            }
                        case "domain":
                            {
                                domains.Add(reader.Value);
                                break;
                            }
                        case "bypassgreylist":
                            {
                                // bool.Parse accepts only true or false, in any case; other text
                                // throws and ends the whole Load.
                                sh.BypassGreylist = bool.Parse(reader.Value);
                                break;
                            }
                    }
                }
            }

            sh.DomainsToForward = domains.ToArray();

            return sh;
        }

        private static void SkipSection(System.Xml.XmlTextReader reader, string tag)
        {
            while (reader.Read())
            {
                // Stops at the first end tag whose lower-cased name equals tag.
                if (reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == tag) return;
            }
        }
    }
}
