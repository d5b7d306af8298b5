using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace EvbeDex.Web
{
    /// <summary>
    /// The skins installed with the web interface: the folders under App_Themes; and a skin's
    /// Skin.xml, whose chart styles (&lt;ChartStyle Name BackgroundColor PointColors/&gt;, colours as
    /// HTML colours, point colours comma-separated) the older sidebar charts are drawn with.
    /// </summary>
    public class SkinXml
    {
        /// <summary>
        /// A chart style of the skin: its background and the colours of its points in order.
        /// </summary>
        public class ChartStyle
        {
            public Color BackgroundColor = Color.Transparent;
            public Color[] PointColors = new Color[0];
        }

        /// <summary>
        /// The skin's chart styles (ChartStyle) by name; none when the skin has no Skin.xml.
        /// </summary>
        public Hashtable ChartStyles = new Hashtable(StringComparer.OrdinalIgnoreCase);

        public static SkinXml GetSkinXml(string path)
        {
            SkinXml skin = new SkinXml();
            if (!File.Exists(path))
                return skin;
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            foreach (XmlElement element in doc.GetElementsByTagName("ChartStyle"))
            {
                ChartStyle style = new ChartStyle();
                if (element.HasAttribute("BackgroundColor"))
                    style.BackgroundColor = ColorTranslator.FromHtml(element.GetAttribute("BackgroundColor"));
                List<Color> points = new List<Color>();
                foreach (string color in element.GetAttribute("PointColors").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    points.Add(ColorTranslator.FromHtml(color.Trim()));
                style.PointColors = points.ToArray();
                skin.ChartStyles[element.GetAttribute("Name")] = style;
            }
            return skin;
        }

        /// <summary>
        /// The names of the installed skins, in name order; none when App_Themes is absent.
        /// </summary>
        public static string[] GetSTIF3Skins()
        {
            List<string> skins = new List<string>();
            string themes = Path.Combine(WebPath.PhysicalAppPath, "App_Themes");
            if (Directory.Exists(themes))
                foreach (string dir in Directory.GetDirectories(themes))
                    skins.Add(Path.GetFileName(dir));
            skins.Sort(StringComparer.OrdinalIgnoreCase);
            return skins.ToArray();
        }
    }
}
