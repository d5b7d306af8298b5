using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Nevron.Utility;

namespace Nevron.GLCore
{
    /// <summary>
    /// Class GLFontCollection.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    public class GLFontCollection : GLSharedObjectCollection
    {
        #region Methods
        /// <summary>
        /// Requests a 2D OpenGL front using the specified font.
        /// </summary>
        /// <param name="pFont">The Win Forms font for which a OpenGL representation to be created</param>
        /// <param name="bTextOverlapsImage">Flag indicating if the text overlaps the text with transparent pixels</param>
        /// <returns>The 2D OpenGL font for the specified Win Forms font.</returns>
        public GL2DFont Request2DFont(Font pFont, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bTextOverlapsImage)
        {
            // Find a suitable 2D font
            this.DisposeUnreferencedObjects();
            // Clearing unreferenced fonts first keeps the search from returning a font that is
            // about to be released and keeps the collection from growing.
            for (Int32 i = 0; i < this.Count; i++)
            {
                GL2DFont f = this[i] as GL2DFont;
                if (f == null)
                    continue;

                // A font is shared only when the overlap flag matches and Font.Equals is true; the
                // same font with the other flag value gets its own GL2DFont.
                if (f.TextOverlapsImage == bTextOverlapsImage && f.Font.Equals(pFont))
                    return f;
            }

            // Create a new 2D font
            GL2DFont font = new GL2DFont(this.mGLContext);
            // Create runs before Add, so a failed creation leaves the collection unchanged.
            font.Create(pFont, bTextOverlapsImage);
            this.Add(font);

            return font;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Sets the distance scaled for all 2D fonts.
        /// </summary>
        /// <param name="fScale2DObjectsPercent">Scale applied to all 2D fonts.</param>
        internal void SetScale2DFonts(float fScale2DObjectsPercent)
        {
            // Unreferenced fonts are disposed first so the scale is set only on fonts still in
            // use.
            this.DisposeUnreferencedObjects();

            for (Int32 i = 0; i < this.Count; i++)
            {
                // Entries that are not GL2DFont are skipped; every matching font gets the same
                // scale value.
                GL2DFont pFont = this[i] as GL2DFont;
                if (pFont != null)
                    pFont.Scale = fScale2DObjectsPercent;
            }
        }
        #endregion
    }
}
