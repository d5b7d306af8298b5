/*
 * Reads and writes the favorite, custom and email report collections kept in one XML file.
 * LoadReports walks the file and, on each non-empty section element, hands the reader to the
 * matching loader. That loader reads up to the section's end element and passes each non-empty
 * report element to the report type's own LoadFromXml. SaveReports writes a Reports root holding
 * only non-empty sections, whose names match, ignoring case, the ones LoadReports looks for.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Provides methods to load and save report information
    /// </summary>
    public class ReportManager
    {

        #region static methods

        /// <summary>
        /// Loads reports from file.  The function never returns null but returns empty collections.
        /// </summary>
        /// <param name="filePath">File to load</param>
        /// <param name="favoriteReports">out: FavoriteReports</param>
        /// <param name="customReports">out: CustomReports</param>
        /// <param name="emailReports">out: EmailReports</param>
        public static void LoadReports(string filePath, out FavoriteReportCollection favoriteReports, out CustomReportCollection customReports, out EmailReportCollection emailReports)
        {
            // The collections are created before any check, so callers get empty ones, never null,
            // when the file is missing or holds no sections.
            favoriteReports = new FavoriteReportCollection();
            customReports = new CustomReportCollection();
            emailReports = new EmailReportCollection();

            if (File.Exists(filePath))
            {
                using (var reader = new XmlTextReader(filePath))
                {
                    // With no resolver, the reader doesn't fetch external DTDs or entities that
                    // the file refers to.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        // Self-closing elements are skipped because they have no end element. A
                        // section loop started on one would find no end tag to stop at and would
                        // read through the rest of the file.
                        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                        {
                            // Names match case-insensitively. Other elements, such as the Reports
                            // root, are simply read past, so their children are still examined.
                            switch (reader.Name.ToLowerInvariant())
                            {
                                case "favoritereports":
                                    LoadFavoriteReports(reader, favoriteReports);
                                    break;
                                case "customreports":
                                    LoadCustomReports(reader, customReports);
                                    break;
                                case "emailreports":
                                    LoadEmailReports(reader, emailReports);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads until this section's end element and ignores elements with other names and empty
        /// ones; the favorite and custom loaders below follow the same pattern.
        /// </summary>
        private static void LoadEmailReports(XmlTextReader reader, EmailReportCollection emailReports)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "emailreports")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name.ToLowerInvariant() == "emailreport")
                {
                    // The reader is positioned on the report's start element when LoadFromXml is
                    // called, and a null result is dropped rather than added.
                    EmailReport report = EmailReport.LoadFromXml(reader);
                    if (report != null)
                        emailReports.AddReport(report);
                }
            }
        }

        private static void LoadFavoriteReports(XmlTextReader reader, FavoriteReportCollection favoriteReports)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "favoritereports")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name.ToLowerInvariant() == "favoritereport")
                {
                    FavoriteReport report = FavoriteReport.LoadFromXml(reader);
                    if (report != null)
                        favoriteReports.AddReport(report);
                }
            }
        }

        private static void LoadCustomReports(XmlTextReader reader, CustomReportCollection customReports)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "customreports")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement && reader.Name.ToLowerInvariant() == "customreport")
                {
                    CustomReport report = CustomReport.LoadFromXml(reader);
                    if (report != null)
                        customReports.AddReport(report);
                }
            }
        }

        /// <summary>
        /// Saves all of the reports to file
        /// </summary>
        /// <param name="filePath">File to save reports to</param>
        /// <param name="favoriteReports">FavoriteReports to save</param>
        /// <param name="customReports">CustomReports to save</param>
        /// <param name="emailReports">EmailReports to save</param>
        public static void SaveReports(string filePath, FavoriteReportCollection favoriteReports, CustomReportCollection customReports, EmailReportCollection emailReports)
        {
            // Creating the writer with a path creates or overwrites the file, encoded as UTF-8.
            XmlTextWriter writer = new XmlTextWriter(filePath, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartDocument();
            writer.WriteStartElement("Reports");

            // A section is written only when it holds at least one report. An empty collection
            // therefore leaves no element, which LoadReports reads back as an empty collection.
            if (favoriteReports.FavoriteReports.Length > 0)
            {
                writer.WriteStartElement("FavoriteReports");

                foreach (FavoriteReport report in favoriteReports.FavoriteReports)
                    report.SaveToXml(writer);

                writer.WriteEndElement();
            }

            if (customReports.CustomReports.Length > 0)
            {
                writer.WriteStartElement("CustomReports");

                foreach (CustomReport report in customReports.CustomReports)
                    report.SaveToXml(writer);

                writer.WriteEndElement();
            }

            if (emailReports.EmailReports.Length > 0)
            {
                writer.WriteStartElement("EmailReports");

                foreach (EmailReport report in emailReports.EmailReports)
                    report.SaveToXml(writer);

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
            writer = null;
        }

        #endregion
    }
}
