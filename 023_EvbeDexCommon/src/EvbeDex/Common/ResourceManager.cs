using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

namespace EvbeDex.Common
{
    /// <summary>
    /// Localized strings by ID for the service, from the language XML files of a folder
    /// ("en.xml", "fr-CA.xml"...: &lt;root&gt;&lt;data name="ID"&gt;text&lt;/data&gt;...&lt;/root&gt;),
    /// the same files as EvbeDex.Web.ResourceManager reads. IDs are matched ignoring case.
    /// </summary>
    public static class ResourceManager
    {
        private static readonly object loadLock = new object();
        private static string languageFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Translations");
        private static Dictionary<string, Dictionary<string, string>> languages;

        /// <summary>
        /// Reads the language files from this folder under the program's folder from now on.
        /// </summary>
        public static void SetRelativeLanguageFolder(string folder)
        {
            lock (loadLock)
            {
                languageFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder);
                languages = null;
            }
        }

        /// <summary>
        /// The string of the ID in the current UI culture, else in its parent language, else in
        /// English; "-NONE-" in a file gives an empty string; an ID found nowhere is returned as
        /// it is.
        /// </summary>
        public static string GetGlobalResourceString(string id)
        {
            string key = id.ToLowerInvariant();
            string culture = Thread.CurrentThread.CurrentUICulture.Name.ToLowerInvariant();
            string text = Find(culture, key) ?? Find(culture.Split('-')[0], key) ?? Find("en", key);
            if (text == null)
                return id;
            return text == "-NONE-" ? string.Empty : text;
        }

        private static string Find(string language, string key)
        {
            Dictionary<string, string> table;
            string text;
            if (Languages.TryGetValue(language, out table) && table.TryGetValue(key, out text) && text.Trim().Length > 0)
                return text;
            return null;
        }

        private static Dictionary<string, Dictionary<string, string>> Languages
        {
            get
            {
                lock (loadLock)
                {
                    if (languages == null)
                        languages = Load(languageFolder);
                    return languages;
                }
            }
        }

        private static Dictionary<string, Dictionary<string, string>> Load(string folder)
        {
            var result = new Dictionary<string, Dictionary<string, string>>();
            if (!Directory.Exists(folder))
                return result;
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                string language = Path.GetFileNameWithoutExtension(file).ToLowerInvariant();
                if (language == "languages")
                    continue;
                try
                {
                    var doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(file);
                    var table = new Dictionary<string, string>();
                    foreach (XmlNode node in doc.SelectSingleNode("root").ChildNodes)
                    {
                        if (node.NodeType == XmlNodeType.Element && node.Attributes["name"] != null)
                            table[node.Attributes["name"].Value.ToLowerInvariant()] = node.InnerText;
                    }
                    result[language] = table;
                }
                catch (XmlException)
                {
                }
            }
            return result;
        }
    }
}
