using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.Web
{
    /// <summary>
    /// The skins installed with the web interface: the folders under App_Themes.
    /// </summary>
    public class SkinXml
    {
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
