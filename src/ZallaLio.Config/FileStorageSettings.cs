/*
 * Holds file storage settings: a FileRestriction and a FileStorageUrl, both created inline so
 * neither member starts null. FileRestriction combines a size cap with a whitelist and a blacklist
 * of FileRestrictionInfo entries. Its constructor turns the cap on at 10240 KB and fills the
 * blacklist from GetDefaultBlacklist. Each FileRestrictionInfo holds one extension, its
 * description and a Guid ID, and can write those three values as XML child elements.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace ZallaLio.Config
{
    [Serializable]
    public class FileStorageSettings
    {
        /// <summary>
        /// Each FileStorageSettings gets its own FileRestriction, so each instance starts with its
        /// own copy of the default blacklist.
        /// </summary>
        public FileRestriction FileRestriction = new FileRestriction();
        public FileStorageUrl StorageUrl = new FileStorageUrl();
    }
    [Serializable]
    public class FileRestriction
    {
        public bool MaxSizeEnabled { get; set; }
        /// <summary>
        /// Measured in kilobytes. The auto-property stores any int, so zero or negative values are
        /// kept as given.
        /// </summary>
        public int MaxSizeInKb { get; set; }
        /// <summary>
        /// Setters are private, so callers change these lists in place rather than replacing them.
        /// </summary>
        public List<FileRestrictionInfo> WhiteList { get; private set; }
        /// <summary>
        /// Follows the same private-setter rule as WhiteList. It is assigned once in the
        /// constructor.
        /// </summary>
        public List<FileRestrictionInfo> BlackList { get; private set; }

        public FileRestriction()
        {
            MaxSizeEnabled = true;
            // Default size cap is 10240 KB, i.e. 10 MB, and it applies from construction because
            // MaxSizeEnabled starts true.
            MaxSizeInKb = 10240;
            WhiteList = new List<FileRestrictionInfo>();
            // Every new instance starts with the built-in blacklist below; the whitelist starts
            // empty.
            BlackList = GetDefaultBlacklist();
        }

        /// <summary>
        /// Builds the default list of blocked extensions, stored upper case without a leading dot,
        /// each with a fresh Guid per call.
        /// </summary>
        private List<FileRestrictionInfo> GetDefaultBlacklist()
        {
            // A new list is built on every call, so editing one instance's blacklist never changes
            // another instance's.
            List<FileRestrictionInfo> blacklist = new List<FileRestrictionInfo>();

            // The initializer's ID replaces the one the FileRestrictionInfo constructor already
            // drew. Either way each entry ends up with its own fresh Guid.
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "AIR", Description = "Adobe AIR Installation Package" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "APP", Description = "FoxPro Generated Application" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "BAT", Description = "Batch File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "CGI", Description = "Common Gateway Interface Script" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "CMD", Description = "Windows Command" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "COM", Description = "DOS Command File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "ESH", Description = "Extended Shell Batch File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "EXE", Description = "Windows Executable File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "GADGET", Description = "Windows Gadget" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "HTA", Description = "HTML Application" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "JAR", Description = "Java Archive File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "JS", Description = "JScript Executable Script" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "JSE", Description = "JScript Encoded File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "JSX", Description = "ExtendScript Script File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "PY", Description = "Python Script" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "PYC", Description = "Python Compiled File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "PYO", Description = "Python Optimized Code" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "RGS", Description = "Registry Script" });
            // RGS and REG share a description, so entries are told apart by Extension or ID, not
            // by Description.
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "REG", Description = "Registry Script" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "PL", Description = "Perl Script" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "SCR", Description = "Script File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "SCRIPT", Description = "Generic Script File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "SCT", Description = "Windows Script Component" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "UDF", Description = "Excel User Defined Function" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "VB", Description = "VBScript File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "VBE", Description = "VBScript Encoded Script File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "VBS", Description = "VBScript File" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "VBSCRIPT", Description = "Visual Basic Script" });
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "WS", Description = "Windows Script" });
            // After this line the list holds 30 entries, kept in the order they were added.
            blacklist.Add(new FileRestrictionInfo() { ID = Guid.NewGuid(), Extension = "WSF", Description = "Windows Script File" });

            return blacklist;
        }
    }
    /// <summary>
    /// Describes one file-extension entry for the whitelist or blacklist.
    /// </summary>
    [Serializable]
    public class FileRestrictionInfo
    {
        public string Extension { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// IDs come from Guid.NewGuid, so entries built in separate calls still get distinct IDs.
        /// </summary>
        public Guid ID { get; set; }

        public FileRestrictionInfo()
        {
            // Each entry gets a new Guid unless one is assigned later, so two default-constructed
            // entries never share an ID.
            ID = Guid.NewGuid();
            // Extension and Description start as empty strings rather than null, so an entry with
            // nothing set still writes empty elements in SaveToXml.
            Extension = string.Empty;
            Description = string.Empty;
        }

        /// <summary>
        /// Writes only child elements; the caller must open and close the enclosing element.
        /// </summary>
        public void SaveToXml(XmlTextWriter writer)
        {
            // The "n" format writes the Guid as 32 hex digits with no hyphens or braces.
            writer.WriteElementString("ID", ID.ToString("n"));
            // The extension is written exactly as stored. Nothing here changes its case or strips
            // a leading dot.
            writer.WriteElementString("Extension", Extension);
            // Elements are always written in the order ID, Extension, Description.
            writer.WriteElementString("Description", Description);
        }
    }
}
