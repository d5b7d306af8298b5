/*
 * Drop-down list of countries read once from App_Data\Countries.xml and shared by every instance.
 * Each OnInit rebuilds the items: first a prompt with an empty value, then one item per country.
 * Render wraps the list in a div with class casing.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System;
using EvbeDex.Web;

namespace RenbeRix.UserControls
{
    [ToolboxData("<{0}:CountryDropDown runat=server />")]
    public class CountryDropDown : DropDownList
    {
        private class CountryInfo
        {
            public string ID;
            public string Name;
        }
        
        /// <summary>
        /// With thread safety on, the list loads once per application domain even under concurrent
        /// first requests. Whatever LoadCountryList returns, including an empty list after an
        /// error, is kept from then on.
        /// </summary>
        private static readonly Lazy<List<CountryInfo>> Countries = new Lazy<List<CountryInfo>>(LoadCountryList, true);

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Items.Clear();
            // The prompt has an empty value, so a list left unchosen submits "".
            Items.Add("-- Please choose one --", "");
            
            foreach (CountryInfo c in Countries.Value)
                Items.Add(c.Name, c.ID);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class='casing'>");
            base.Render(writer);
            writer.Write("</div>");
        }

        private static List<CountryInfo> LoadCountryList()
        {
            List<CountryInfo> list = new List<CountryInfo>();

            // Any read or parse error ends loading, and the countries read so far are returned.
            try
            {
                FileStream fs = new FileStream(WebPath.PhysicalAppPath + @"App_Data\Countries.xml", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                XmlReader reader = XmlReader.Create(fs);

                while (reader.Read())
                {
                    // Each element named Country adds an item; other nodes are skipped.
                    if (reader.Name != "Country")
                        continue;

                    string country = reader.ReadElementContentAsString();
                    // The value is the lowercased name, e.g. "Germany" gives the value "germany".
                    list.Add(new CountryInfo { Name = country, ID = country.ToLowerInvariant() });
                }

                reader.Close();
                fs.Close();
            }
            catch { }

            return list;
        }
    }
}
