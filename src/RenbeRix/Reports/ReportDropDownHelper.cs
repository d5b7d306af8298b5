/*
 * Builds a flat list of drop-down items from a menu XML file, read forward-only with an
 * XmlTextReader; the isSA and isDA flags passed to the constructor filter out entries restricted
 * to system or domain admins. Each element yields at most one item, whose caption is the localized
 * Text attribute and whose value comes from NavigateUrl. Nesting shows as a running prefix string
 * that grows at expanded elements and shrinks at each closing Node element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Web.UI.WebControls;
using EvbeDex.Common;

namespace RenbeRix.Reports
{
    public class ReportDropDownHelper
    {
        #region Declare Variables
        private string xmlFile;
        private bool isSA;
        private bool isDA;
        #endregion

        #region Getters and setters
        public string XmlFile
        {
            get { return xmlFile; }
            set { xmlFile = value; }
        }
        public bool IsSA
        {
            get { return isSA; }
        }
        public bool IsDA
        {
            get { return isDA; }
        }
        #endregion

        #region Constructors
        public ReportDropDownHelper(string xmlFile, bool isSA, bool isDA)
        {
            this.xmlFile = xmlFile;
            this.isSA = isSA;
            this.isDA = isDA;
        }
        #endregion

        #region Helpers
        public List<ListItem> GetList()
        {
            List<ListItem> lst = new List<ListItem>();
            XmlTextReader reader = new XmlTextReader(xmlFile);
            // With no resolver, DTDs or external entities that the file references are not
            // fetched.
            reader.XmlResolver = null;
            // The indent prefix: "|" alone means top level and adds nothing, and each open nesting
            // level adds "--", so an item one level down reads "|--Caption".
            string listSpace = "|";
            try
            {
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            ListItem li = new ListItem();
                            // Read before moving onto the attributes, because IsEmptyElement is
                            // false once the reader sits on an attribute node.
                            bool isEmptyElement = reader.IsEmptyElement;
                            // The indexer reads the element's attributes by name wherever the
                            // reader sits among them, so the three checks below give the same
                            // answer on every pass. A failing check therefore fires on the first
                            // attribute, Text is never set, and the element adds nothing.
                            while (reader.MoveToNextAttribute())
                            {
                                if (reader["Requires"] != null) //Skip items the user isn't allowed to see
                                {
                                    string Requires = reader["Requires"];
                                    if ((Requires.ToLowerInvariant() == "domainadmin" && !isDA) || (Requires.ToLowerInvariant() == "systemadmin" && !isSA))
                                    {
                                        break;
                                    }
                                }
                                if (reader["Value"] != null) //Value doesn't work with panel bar
                                {
                                    break;
                                }
                                // The lowercased URL is checked against a lowercase pattern, so
                                // elements whose NavigateUrl has no report id end the loop here.
                                if (reader["NavigateUrl"] != null && !reader["NavigateUrl"].ToLowerInvariant().Contains("?reportid=")) //If navigate url is not equal to current webpage
                                {
                                    break;
                                }
                                // Every "#" is removed from the Text value before the resource
                                // lookup.
                                if (reader.Name == "Text")
                                {
                                    if (listSpace != "|")
                                    {
                                        li.Text = listSpace + ResourceManager.GetGlobalResourceString(reader["Text"].Replace("#", ""));
                                    }
                                    else
                                    {
                                        li.Text = ResourceManager.GetGlobalResourceString(reader["Text"].Replace("#", ""));
                                    }
                                }
                                if (reader.Name == "NavigateUrl")
                                {
                                    string check = reader["NavigateUrl"];
                                    // The value is the URL from "?reportId=10" to its end, matched
                                    // with exact case; for example, "Report.aspx?reportId=1023"
                                    // gives "?reportId=1023".
                                    int posReportId = check.IndexOf("?reportId=" + "10");
                                    string index = check.Substring(posReportId, check.Length - posReportId); //Gets the report id part of the url and sets it as the value
                                    li.Value = index;
                                }
                                // Deepens the prefix for everything read after it, including this
                                // element's own caption when Expanded comes before Text in the
                                // attribute list. Self-closing elements add no level, since they
                                // have no end tag to undo it.
                                if (reader.Name == "Expanded" && !isEmptyElement) //Add space to tabs that aren't expanded (sub menu)
                                {
                                    listSpace += "--";
                                }
                            }
                            // An element with no Text attribute keeps an empty caption and is left
                            // out.
                            if (li.Text != "")
                            {
                                lst.Add(li);
                            }
                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "Node")
                            {
                                // Removes the two characters after the "|", undoing one level; at
                                // top level the length is 1, so nothing changes.
                                if (listSpace.Length >= 3)
                                {
                                    listSpace = listSpace.Remove(1, 2);

                                }
                            }
                            break;
                    }
                }
                return lst;
            }
            catch
            {
                // Exceptions pass through unchanged, and the finally block closes the file reader
                // on both paths.
                throw;
            }
            finally
            {
                reader.Close();
                reader = null;
            }
        }
        #endregion
    }
}
