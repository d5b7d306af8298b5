/*
 * Loads a skin description from an XML file into a SkinDefinition holding a name, author, product
 * and a list of chart styles, each with its own list of series styles. Get is the only way to
 * build one: it checks the ASP.NET cache, and on a miss reads the file element by element, filling
 * the object and caching it against the file path. Chart styles and series are linked by reading
 * order: each series element is added to the chart style read most recently. ParseColor turns
 * attribute text into colors.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Web.Caching;

namespace RenbeRix.HelperClasses.Configuration
{
    public class SkinDefinition
    {
        public string Name = "";
        public string Author = "";
        public string Product = "";
        /// <summary>
        /// Holds SkinDefinitionChartStyle objects in the order their CHARTSTYLE elements appear in
        /// the file.
        /// </summary>
        public ArrayList ChartStyles = new ArrayList();

        /// <summary>
        /// Protected, so outside code gets instances only through Get or a derived class.
        /// </summary>
        protected SkinDefinition()
        {
        }

        /// <summary>
        /// Accepts "A,R,G,B" or "R,G,B" decimal components, or a color name: "128,255,0,0" gives
        /// red at alpha 128, "255,0,0" gives opaque red, and "Red" goes to Color.FromName.
        /// Non-numeric parts in the comma forms make int.Parse throw.
        /// </summary>
        private static Color ParseColor( string s )
        {
            string[] parts = s.Split( new char[] { ',' } );
            if ( parts.Length == 4 )
                return Color.FromArgb( int.Parse( parts[0] ), int.Parse( parts[1] ), int.Parse( parts[2] ), int.Parse( parts[3] ) );
            if ( parts.Length == 3 )
                return Color.FromArgb( int.Parse( parts[0] ), int.Parse( parts[1] ), int.Parse( parts[2] ) );
            else
                return Color.FromName( s );
        }

        public static SkinDefinition Get( string absFilename )
        {
            // The key includes the absolute path, so each skin file has its own cache entry.
            object sd = HttpContext.Current.Cache[ "skindef-" + absFilename ];
            if ( sd == null )
            {
                SkinDefinition data = new SkinDefinition();
                SkinDefinitionChartStyle curChartStyle = null;
                XmlTextReader reader = null;
                Stream s = null;
                try
                {
                    // FileShare.Read lets other requests read the same file while it is open here.
                    s = new BufferedStream( new FileStream( absFilename, FileMode.Open, FileAccess.Read, FileShare.Read ) );
                    reader = new XmlTextReader( s );
                    // With no resolver, external DTDs and entities referenced by the file are not
                    // fetched.
                    reader.XmlResolver = null;
                    while ( reader.Read() )
                    {
                        if ( reader.NodeType == XmlNodeType.Element )
                        {
                            // Element names match in any letter case, and unrecognized elements
                            // are skipped while Read still walks into their children.
                            switch ( reader.Name.ToUpper() )
                            {
                                case "NAME":
                                    // ReadString takes the element's text content, and a later
                                    // NAME element overwrites an earlier one.
                                    data.Name = reader.ReadString();
                                    break;
                                case "AUTHOR":
                                    data.Author = reader.ReadString();
                                    break;
                                case "PRODUCT":
                                    data.Product = reader.ReadString();
                                    break;

                                case "CHARTSTYLE":
                                    // Each CHARTSTYLE starts a new style that becomes the target
                                    // for the SERIES elements after it.
                                    curChartStyle = new SkinDefinitionChartStyle();
                                    data.ChartStyles.Add( curChartStyle );

                                    // Attribute names must match exactly in case, and an absent
                                    // attribute leaves the field's default value.
                                    string val = reader.GetAttribute( "Name" );
                                    if ( val != null )
                                        curChartStyle.Name = val;

                                    val = reader.GetAttribute( "BackgroundColor" );
                                    if ( val != null )
                                        curChartStyle.BackgroundColor = ParseColor( val );

                                    val = reader.GetAttribute( "Type" );
                                    if ( val != null )
                                        curChartStyle.Type = val;

                                    val = reader.GetAttribute( "FontColor" );
                                    if ( val != null )
                                        curChartStyle.FontColor = ParseColor( val );

                                    val = reader.GetAttribute( "AxisColor" );
                                    if ( val != null )
                                        curChartStyle.AxisColor = ParseColor( val );

                                    val = reader.GetAttribute( "Projection" );
                                    if ( val != null )
                                        curChartStyle.Projection = val;

                                    break;

                                case "SERIES":

                                    SkinDefinitionChartSeriesStyle sstyle = new SkinDefinitionChartSeriesStyle();
                                    // The series joins the chart style read most recently, so a
                                    // SERIES element must follow a CHARTSTYLE element.
                                    curChartStyle.SeriesStyles.Add( sstyle );

                                    val = reader.GetAttribute( "Name" );
                                    if ( val != null )
                                        sstyle.Name = val;

                                    val = reader.GetAttribute( "Color1" );
                                    if ( val != null )
                                        sstyle.Color1 = ParseColor( val );

                                    val = reader.GetAttribute( "Color2" );
                                    if ( val != null )
                                        sstyle.Color2 = ParseColor( val );

                                    break;

                            }
                        }



                    }
                    sd = data;
                    // The file dependency evicts the entry when the file changes, so the next Get
                    // reads it again.
                    HttpContext.Current.Cache.Insert( "skindef-" + absFilename, sd, new CacheDependency( absFilename ) );
                }
                finally
                {
                    // Runs even if parsing throws, and in that case nothing is cached and the
                    // exception reaches the caller.
                    if ( reader != null )
                        reader.Close();
                    if ( s != null )
                        s.Close();
                }
            }
            // Every caller gets the same cached instance, so changing its fields affects later
            // requests too.
            return (SkinDefinition)sd;
        }
    }

    /// <summary>
    /// One chart style, with its colors and a list of SkinDefinitionChartSeriesStyle entries.
    /// </summary>
    public class SkinDefinitionChartStyle
    {
        public string Name = "";
        public Color BackgroundColor;
        public string Type = "";
        public Color FontColor;
        public Color AxisColor;
        public string Projection = "";
        public ArrayList SeriesStyles = new ArrayList();
    }

    /// <summary>
    /// The pair of colors for one named series inside a chart style.
    /// </summary>
    public class SkinDefinitionChartSeriesStyle
    {
        public string Name = "";
        public Color Color1;
        public Color Color2;
    }
}
