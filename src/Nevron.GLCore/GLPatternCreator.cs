using System.Runtime;
using System.Runtime.InteropServices;

using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using Nevron.Utility;

namespace Nevron.GLCore
{
    /// <summary>
    /// Class GLPatternCreator.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class GLPatternCreator
    {
        #region Fields

        /// <summary>
        /// type of the texture
        /// </summary>
        protected PatternType _PatternType = PatternType.Percent5;

        /// <summary>
        /// First pattern color
        /// </summary>
        protected Color _Color1 = Color.White;

        /// <summary>
        /// Second pattern color.
        /// </summary>
        protected Color _Color2 = Color.Black;

        /// <summary>
        /// shared image helper
        /// </summary>
        protected static GLDrawHelper _Helper;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public GLPatternCreator()
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a pattern bitmap.
        /// </summary>
        /// <param name="nType">Pattern type.</param>
        /// <param name="Color1">First pattern color.</param>
        /// <param name="Color2">Second pattern color.</param>
        /// <param name="szBitmap">Size of bitmap.</param>
        /// <param name="bDither">Flag indicating if color dither should be used.</param>
        /// <returns>Bitmap image.</returns>
        public Bitmap CreatePattern(PatternType nType,
            Color Color1,
            Color Color2,
            Size szBitmap,
            [MarshalAs(UnmanagedType.U1)] bool bDither)
        {
            // Create a Bitmap object and associate it with a Graphics object.

            Bitmap bitmap = new Bitmap(szBitmap.Width, szBitmap.Height, PixelFormat.Format32bppArgb);
            // The Graphics object wraps a GDI+ handle on the bitmap, so it is disposed below once
            // drawing is finished; the bitmap itself is returned and belongs to the caller.
            Graphics graphics = Graphics.FromImage(bitmap);
            // fill the background
            _PatternType = nType;
            // The pattern type and both colours are stored in fields rather than passed, because
            // DrawHatchBitmap reads them from the instance; these fields keep the values of the
            // most recent call.
            _Color1 = Color1;
            _Color2 = Color2;
            DrawHatchBitmap(graphics, szBitmap);

            // Dispose must come after DrawHatchBitmap, since drawing needs the Graphics object.
            graphics.Dispose();
            return bitmap;
        }
        #endregion
    }
}
