using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// Allows for the contents to be fully scrollable and resizable. 
    /// This is automatically added to the <see cref="HyperSplitter"/> control as panes are added.
    /// </summary>
    [Serializable]
    public class HyperPane : Control, INamingContainer
    {
        /// <summary>
        /// Picks which dimension a saved cookie size restores: true means width, false means
        /// height.
        /// </summary>
        internal Boolean isHorizontal;

        /// <summary>
        /// The options that define the behavior of the <see cref="HyperPane"/>.
        /// </summary>
        public HyperPaneOptions Options;

        /// <summary>
        /// Any custom CSS class for the pane.
        /// </summary>
        public String CssClass;

        #region wrappers
        /// <summary>
        /// Gets/Sets if there should be a cookie set that will store the width/height of the pane for the user for next time.
        /// </summary>
        public String ResizeCookieName
        {
            // Options is created in the constructor, so these wrappers read and write it directly.
            // If Options is replaced with null, they throw.
            get { return Options.ResizeCookieName; }
            set { Options.ResizeCookieName = value; }
        }

        /// <summary>
        /// Gets/sets if the pane is resizable.
        /// </summary>
        public Boolean Resizable
        {
            get { return Options.Resizable; }
            set { Options.Resizable = value; }
        }

        /// <summary>
        /// Gets/Sets the minimum width of the pane.
        /// </summary>
        public Int32 MinWidth
        {
            get { return Options.MinWidth; }
            set { Options.MinWidth = value; }
        }

        /// <summary>
        /// Gets/Sets the max width of the pane.
        /// </summary>
        public Int32 MaxWidth
        {
            get { return Options.MaxWidth; }
            set { Options.MaxWidth = value; }
        }

        /// <summary>
        /// Gets/Sets the width of the pane.
        /// </summary>
        public Int32 Width
        {
            get { return Options.Width; }
            set
            {
                Options.Width = value;

                // A limit left at 0 counts as unset. It is pinned to this size. For example, Width
                // = 300 with both limits at 0 gives MinWidth = 300 and MaxWidth = 300, so the pane
                // cannot be resized until the limits are set. Set the limits before the size to
                // keep a range.
                if (MinWidth == 0)
                    MinWidth = value;

                if (MaxWidth == 0)
                    MaxWidth = value;
            }
        }

        /// <summary>
        /// Gets/Sets the minimum height of the pane.
        /// </summary>
        public Int32 MinHeight
        {
            get { return Options.MinHeight; }
            set { Options.MinHeight = value; }
        }

        /// <summary>
        /// Gets/Sets the max height of the pane.
        /// </summary>
        public Int32 MaxHeight
        {
            get { return Options.MaxHeight; }
            set { Options.MaxHeight = value; }
        }

        /// <summary>
        /// Gets/Sets the height of the pane.
        /// </summary>
        public Int32 Height
        {
            get { return Options.Height; }
            set
            {
                Options.Height = value;

                // As with Width, a 0 limit is pinned to this size. For example, Height = 150 on a
                // new pane fixes the range at 150 to 150.
                if (MinHeight == 0)
                    MinHeight = value;
                
                if (MaxHeight == 0)
                    MaxHeight = value;
            }
        }

        #endregion

        /// <summary>
        /// Default constructor, sets up defaults
        /// </summary>
        public HyperPane()
        {
            Options = new HyperPaneOptions();
        }

        /// <summary>
        /// Gets the value for the given cookie.
        /// </summary>
        /// <param name="cookie"></param>
        /// <returns></returns>
        public static String GetCookieValue(HttpCookie cookie)
        {
            // Null and empty cookie values both return null. Only the exact "OPERA:" prefix is
            // stripped: its six characters go, and encoded "%22" becomes a double quote so the
            // rest parses as JSON.
            if (cookie != null && cookie.Value.HasValue())
            {
                String value = cookie.Value;
                if (cookie.Value.StartsWith("OPERA:"))
                    value = value.Substring(6).Replace("%22", "\"");

                return value;
            }
            return null;
        }

        /// <summary>
        /// Removes the given name from the cookie hash value
        /// </summary>
        /// <param name="Request"></param>
        /// <param name="name"></param>
        public static void ClearCookieHashValue(HttpRequest Request, String name)
        {
            // Any failure, such as unparsable JSON, leaves the cookies untouched.
            try
            {
                HttpCookie cookie = Request.Cookies["STHashCookie"];
                if (cookie != null && cookie.Value != null)
                {
                    var ser = new JavaScriptSerializer();
                    var dict = ser.Deserialize<Dictionary<String, String>>(GetCookieValue(cookie));
                    if (dict.ContainsKey(name))
                        dict.Remove(name);
                    // The whole dictionary is written back under the shared cookie name. This
                    // happens even when the name was absent, and the other entries are kept.
                    cookie = new HttpCookie("STHashCookie") { Value = ser.Serialize(dict) };
                    HttpContext.Current.Response.Cookies.Add(cookie);
                }
            }
            catch { }
        }

        private static String GetCookieHashValue(HttpRequest Request, String name)
        {
            try
            {
                // All panes share one JSON cookie keyed by ResizeCookieName, so two panes given
                // the same name share one saved size.
                HttpCookie cookie = Request.Cookies["STHashCookie"];
                if (cookie != null && cookie.Value != null)
                {
                    var ser = new JavaScriptSerializer();
                    var dict = ser.Deserialize<Dictionary<String, String>>(GetCookieValue(cookie));
                    if (dict.ContainsKey(name))
                        return dict[name];
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// Sets up the cookie stuff on pre render.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            if (ResizeCookieName.HasValue())
            {

                // A missing cookie, a missing name or a failed parse all come back as "", so
                // nothing is restored and the configured size stays.
                String sizeValue = GetCookieHashValue(Page.Request, ResizeCookieName);
                if (!String.IsNullOrEmpty(sizeValue))
                {
                    int size = 200;
                    // The 200 is never used, because TryParse overwrites it. A value that does not
                    // parse as an integer is ignored.
                    if (Int32.TryParse(sizeValue, out size))
                    {
                        // A horizontal splitter stores the pane's width and a vertical one its
                        // height, so the single saved number is read against the layout's
                        // direction.
                        if (isHorizontal)
                        {
                            // This goes through the Width setter, so a saved size also becomes
                            // MinWidth or MaxWidth when either is still 0.
                            Width = size;
                        }
                        else
                        {
                            Height = size;
                        }
                    }
                }
            }

            // The restore runs before base.OnPreRender, so the saved size is already in Options
            // when pre-render handling continues.
            base.OnPreRender(e);
        }

        /// <summary>
        /// Renders the contents for the pane.
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (isHorizontal)
            {
                writer.Indent += 1;
                base.Render(writer);
                writer.Indent -= 1;
                
            }
            else
            {
                writer.Indent += 1;
                base.Render(writer);
                writer.Indent -= 1;
            }
        }
    }


    /// <summary>
    /// A special pane that can be used within an <see cref="HyperSplitter"/> control that lets the user know they can drag the splitbar to resize the panes.
    /// </summary>
    public class HyperSplitBar : HyperPane
    {
        /// <summary>
        /// Sets the SplitBar property of the <see cref="HyperPaneOptions"/> to true.
        /// </summary>
        public HyperSplitBar()
        {
            // This marks the drag bar in its options. Otherwise the bar is a plain HyperPane.
            Options.SplitBar = true;
        }
    }
}
