using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// The resources of a domain, kept in the domain's domainResources.xml (as its user groups are
    /// kept in userGroups.xml).
    /// </summary>
    public class DomainResourceCollection
    {
        private readonly List<DomainResource> resources = new List<DomainResource>();
        private readonly string directory;

        public DomainResourceCollection(string directory)
        {
            this.directory = directory;
        }

        public string Directory
        {
            get { return directory; }
        }

        public DomainResource[] Resources
        {
            get
            {
                lock (resources)
                    return resources.ToArray();
            }
        }

        /// <summary>
        /// The resource with the id, ignoring case, or null.
        /// </summary>
        public DomainResource Get(string id)
        {
            lock (resources)
                return resources.Find(r => string.Equals(r.ID, id, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(DomainResource resource)
        {
            lock (resources)
                resources.Add(resource);
        }

        public void Remove(string id)
        {
            lock (resources)
                resources.RemoveAll(r => string.Equals(r.ID, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The resources of the domain folder's domainResources.xml (or its backup); none when
        /// neither exists.
        /// </summary>
        public static DomainResourceCollection Load(string directory)
        {
            DomainResourceCollection collection = new DomainResourceCollection(directory);
            using (XmlTextReader reader = DataManager.ReadConfigFile(Path.Combine(directory, "domainResources.xml"), Path.Combine(directory, "domainResources_bak.xml")))
            {
                if (reader == null)
                    return collection;
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Resource")
                    {
                        DomainResource resource = new DomainResource();
                        resource.ID = reader.GetAttribute("id");
                        resource.Name = reader.GetAttribute("name");
                        resource.Type = reader.GetAttribute("type");
                        resource.IsRoom = string.Equals(reader.GetAttribute("isRoom"), "true", StringComparison.OrdinalIgnoreCase);
                        collection.resources.Add(resource);
                    }
                }
            }
            return collection;
        }

        /// <summary>
        /// Writes domainResources.xml through a temporary file.
        /// </summary>
        public void Save()
        {
            string filePath = Path.Combine(directory, "domainResources.xml");
            string tempPath = Path.Combine(directory, "domainResources_temp.xml");
            string backupPath = Path.Combine(directory, "domainResources_bak.xml");

            using (XmlTextWriter writer = new XmlTextWriter(tempPath, System.Text.Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("DomainResources");
                foreach (DomainResource resource in Resources)
                {
                    writer.WriteStartElement("Resource");
                    writer.WriteAttributeString("id", resource.ID);
                    writer.WriteAttributeString("name", resource.Name);
                    writer.WriteAttributeString("type", resource.Type);
                    writer.WriteAttributeString("isRoom", resource.IsRoom ? "true" : "false");
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            DataManager.CommitTempFile(tempPath, backupPath, filePath);
        }
    }
}
