/*
 * Renders a two-color gradient into a square 32-bit ARGB bitmap and stretches it to the requested
 * size when needed. CreateGradient stores the description in a field, fills the 3x3 histCol grid
 * from the style and variant, runs two further instance steps, then dispatches on the style to one
 * Draw method. That Draw method paints lines or filled squares using colors from InterpolateColor.
 * Every Draw method reads its variant and colors from the stored gradientDescription, so each
 * depends on CreateGradient having set it first. All working state lives in instance fields that
 * each call overwrites.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// Class that creates a gradient bitmap out of passed parameters.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public partial class GLGradientCreator
	{
		protected int step;
		protected GLGradientDescription gradientDescription;
		/// <summary>
		/// Nine colors forming a 3x3 grid read row by row (index 3 * row + column).
		/// CreateColorMatrix fills it so each cell holds the color the Draw methods put in that
		/// region of the bitmap.
		/// </summary>
		protected Color[] histCol;
		protected Color[] cornerCol;
		protected Point[] points;
		protected aj helper;
		protected static ah sharedHelper;

		/// <summary>
		/// Default constructor of the class
		/// </summary>
		public GLGradientCreator()
		{
			// CreateColorMatrix writes histCol indices 0 through 8 with no length checks of its
			// own, so histCol must keep the nine cells allocated here.
			this.histCol = new Color[9];
			this.cornerCol = new Color[4];
			this.points = new Point[9];
			this.step = 0;
		}

		/// <summary>
		/// Function that creates a new gradient bitmap
		/// </summary>
		/// <param name="rGradientDescription">Reference to the description of the new gradient.</param>
		/// <param name="szBitmap">Size of the new bitmap.</param>
		/// <param name="bDither">Dithering flag.</param>
		public Bitmap CreateGradient(ref GLGradientDescription rGradientDescription, Size szBitmap, bool bDither)
		{
			// Kept in a field because CreateColorMatrix and every Draw method read the style,
			// variant and colors from it rather than taking them as parameters.
			gradientDescription = rGradientDescription;

			CreateColorMatrix();
			// These two calls come after CreateColorMatrix has filled histCol and before the
			// bitmap is created.
			l1I11lI1();
			lIl1IIlI();

			// The Draw methods only paint a square of side nSize, so a non-square request is
			// painted at its longer side and stretched afterwards. Example: 300x100 gives nSize
			// 300, a 300x300 square later squeezed to 300x100. Setting bDither also takes this
			// path for a square size, which redraws the square into a fresh bitmap of the same
			// size.
			int nSize;
			bool bUltraWideAspect = false;
			// compute intermediate size of the gradient if it's not square
			if(szBitmap.Width==szBitmap.Height && !bDither)
				nSize = szBitmap.Width;
			else 
			{
				if(szBitmap.Width>=szBitmap.Height)
					nSize = szBitmap.Width;
				else 
					nSize = szBitmap.Height;
				bUltraWideAspect = true;
			}

			// If the style matches none of the cases below, nothing is painted on this bitmap
			// before it is returned.
			Bitmap bitmap1 = new Bitmap(nSize, nSize, PixelFormat.Format32bppArgb);
			Graphics graphics = Graphics.FromImage(bitmap1);
			// call the function specified by the style of gradient
			switch(gradientDescription.m_nStyle)
			{
				case GradientStyle.Horizontal:
					DrawHorizontal(graphics, nSize);
					break;

				case GradientStyle.Vertical:    
					DrawVertical(graphics, nSize);
					break;

				case GradientStyle.DiagonalUp:
					DrawDiagonalUp(graphics, nSize);
					break;

				case GradientStyle.DiagonalDown:
					DrawDiagonalDown(graphics, nSize);
					break;

				case GradientStyle.FromCorner:
					DrawFromCorner(graphics, nSize);
					break;

				case GradientStyle.FromCenter:
					DrawFromCenter(graphics, nSize);
					break;
			}

			// The Graphics must be released before bitmap1 is read by DrawImage or returned to the
			// caller.
			graphics.Dispose();

			Bitmap bitmap2;
            // if the bitmap was not of square shape, we need to resize it accordingly
			if(bUltraWideAspect) 
			{
				bitmap2 = new Bitmap(szBitmap.Width, szBitmap.Height, PixelFormat.Format32bppArgb);
				graphics = Graphics.FromImage(bitmap2);

				// DrawImage with a destination width and height scales the whole square into the
				// target, so the gradient is stretched along the shorter axis rather than cropped.
				graphics.DrawImage(bitmap1, 0, 0, szBitmap.Width, szBitmap.Height);
				graphics.Dispose();

				// get rid of the old intermediate bitmap
				bitmap1.Dispose();
			}
			else
				bitmap2 = bitmap1;

			// The caller owns the returned bitmap and must dispose it; when a resize happened, the
			// intermediate square has already been disposed.
			return bitmap2;
		}

		/// <summary>
		/// Muxes 2 colors to produce an intermideate one;
		/// used to create gradients
		/// </summary>
		/// <param name="nCurrent">Ordinal number of iteration; i.e. the "step of mixing".</param>
		/// <param name="nTotal">Total number of iterations.</param>
		/// <param name="rgbColor1">First color.</param>
		/// <param name="rgbColor2">Second color.</param>
		protected Color InterpolateColor(int nCurrent, int nTotal, Color rgbColor1, Color rgbColor2)
		{
			// Each channel moves nCurrent / nTotal of the way from rgbColor1 to rgbColor2. The
			// integer difference is multiplied by nCurrent and divided as a float, then 0.5 is
			// added and the sum truncated. Example: R from 0 to 200 at step 1 of 4 gives 50.5,
			// truncated to 50. Step 0 returns rgbColor1's channels and step nTotal returns
			// rgbColor2's.
			float fTotal = nTotal;
			// The three-argument FromArgb sets alpha to 255, so every result is opaque whatever
			// alpha the inputs carry.
			Color rgbColor = Color.FromArgb
				((int)((rgbColor2.R - rgbColor1.R) * nCurrent / fTotal + 0.5) + rgbColor1.R,
				(int)((rgbColor2.G - rgbColor1.G) * nCurrent / fTotal + 0.5) + rgbColor1.G,
				(int)((rgbColor2.B - rgbColor1.B) * nCurrent / fTotal + 0.5) + rgbColor1.B);

			return rgbColor;
		}

		/// <summary>
		/// Muxes two colors to get the mean one
		/// </summary>
		/// <param name="Color1">First color.</param>
		/// <param name="Color2">Second color.</param>
		protected Color MeanColor(ref Color Color1, ref Color Color2)
		{
			// Averages all four channels, alpha included, rounding halves up through (a + b + 1) *
			// 0.5 truncated. So 0 and 255 give 128, and 10 and 11 give 11.
			Color color = Color.FromArgb((int) ((Color1.A + Color2.A + 1.0) * 0.5), 
				(int) ((Color1.R + Color2.R + 1.0) * 0.5), 
				(int) ((Color1.G + Color2.G + 1.0) * 0.5), 
				(int) ((Color1.B + Color2.B + 1.0) * 0.5));

			return color;
		}

		/// <summary>
		/// This function fills the array with 9 colors used in a 3x3 gradient bitmap.
		/// </summary>
		protected void CreateColorMatrix()
		{
			Color color1;
			Color color2;
			Color colorMiddle;
			Color colorQuarter1;
			Color colorQuarter2;

			color1 = gradientDescription.m_rgbColor1;
			color2 = gradientDescription.m_rgbColor2;

			// colorMiddle is the midpoint; colorQuarter1 is a quarter of the way from color1 and
			// colorQuarter2 three quarters, both by halving again. Example with R 0 and 200:
			// middle 100, quarters 50 and 150.
			colorMiddle = MeanColor(ref color1, ref color2);
			colorQuarter1 = MeanColor(ref color1, ref colorMiddle);
			colorQuarter2 = MeanColor(ref color2, ref colorMiddle);

			// color matrix for 3x3 gradient
			switch(gradientDescription.m_nStyle) 
			{
				// Each assignment chain copies one color along a row of the grid. Rows 0-2, 3-5
				// and 6-8 each take one color, matching DrawHorizontal's one color per pixel row.
				case GradientStyle.Horizontal:
					switch(gradientDescription.m_nVariant)
					{
						case GradientVariant.Variant1:
							histCol[2] = color1;
							histCol[1] = histCol[2];
							histCol[0] = histCol[1];
							histCol[5] = colorMiddle;
							histCol[4] = histCol[5];
							histCol[3] = histCol[4];
							histCol[8] = color2;
							histCol[7] = histCol[8];
							histCol[6] = histCol[7];
							break;
				
						case GradientVariant.Variant2:
							histCol[2] = color2;
							histCol[1] = histCol[2];
							histCol[0] = histCol[1];
							histCol[5] = colorMiddle;
							histCol[4] = histCol[5];
							histCol[3] = histCol[4];
							histCol[8] = color1;
							histCol[7] = histCol[8];
							histCol[6] = histCol[7];
							break;

						// Variant3 and Variant4 repeat one color on both outer rows and put the
						// other in the middle row, the same mirrored bands DrawHorizontal paints
						// for those variants.
						case GradientVariant.Variant3:
							histCol[2] = color1;
							histCol[1] = histCol[2];
							histCol[0] = histCol[1];
							histCol[5] = color2;
							histCol[4] = histCol[5];
							histCol[3] = histCol[4];
							histCol[8] = color1;
							histCol[7] = histCol[8];
							histCol[6] = histCol[7];
							break;
				
						case GradientVariant.Variant4:
							histCol[2] = color2;
							histCol[1] = histCol[2];
							histCol[0] = histCol[1];
							histCol[5] = color1;
							histCol[4] = histCol[5];
							histCol[3] = histCol[4];
							histCol[8] = color2;
							histCol[7] = histCol[8];
							histCol[6] = histCol[7];
							break;
					}
					break;

				// Same scheme turned a quarter: columns 0,3,6 then 1,4,7 then 2,5,8 each take one
				// color.
				case GradientStyle.Vertical:
					switch(gradientDescription.m_nVariant)
					{
						case GradientVariant.Variant1:
							histCol[6] = color1;
							histCol[3] = histCol[6];
							histCol[0] = histCol[3];
							histCol[7] = colorMiddle;
							histCol[4] = histCol[7];
							histCol[1] = histCol[4];
							histCol[8] = color2;
							histCol[5] = histCol[8];
							histCol[2] = histCol[5];
							break;

						case GradientVariant.Variant2:
							histCol[6] = color2;
							histCol[3] = histCol[6];
							histCol[0] = histCol[3];
							histCol[7] = colorMiddle;
							histCol[4] = histCol[7];
							histCol[1] = histCol[4];
							histCol[8] = color1;
							histCol[5] = histCol[8];
							histCol[2] = histCol[5];
							break;

						case GradientVariant.Variant3:
							histCol[6] = color1;
							histCol[3] = histCol[6];
							histCol[0] = histCol[3];
							histCol[7] = color2;
							histCol[4] = histCol[7];
							histCol[1] = histCol[4];
							histCol[8] = color1;
							histCol[5] = histCol[8];
							histCol[2] = histCol[5];
							break;

						case GradientVariant.Variant4:
							histCol[6] = color2;
							histCol[3] = histCol[6];
							histCol[0] = histCol[3];
							histCol[7] = color1;
							histCol[4] = histCol[7];
							histCol[1] = histCol[4];
							histCol[8] = color2;
							histCol[5] = histCol[8];
							histCol[2] = histCol[5];
							break;
				}
				break;

				// Cells are graded by row plus column. The top-left cell 0 and bottom-right cell 8
				// hold the end colors, the anti-diagonal 2, 4, 6 holds the midpoint and the cells
				// between hold the quarter colors, as DrawDiagonalUp paints.
				case GradientStyle.DiagonalUp:
					switch(gradientDescription.m_nVariant)
					{
						case GradientVariant.Variant1:
							histCol[0] = color1;
							histCol[3] = colorQuarter1;
							histCol[1] = histCol[3];
							histCol[6] = colorMiddle;
							histCol[4] = histCol[6];
							histCol[2] = histCol[4];
							histCol[7] = colorQuarter2;
							histCol[5] = histCol[7];
							histCol[8] = color2;
							break;

						case GradientVariant.Variant2:
							histCol[0] = color2;
							histCol[3] = colorQuarter2;
							histCol[1] = histCol[3];
							histCol[6] = colorMiddle;
							histCol[4] = histCol[6];
							histCol[2] = histCol[4];
							histCol[7] = colorQuarter1;
							histCol[5] = histCol[7];
							histCol[8] = color1;
							break;

						case GradientVariant.Variant3:
							histCol[0] = color1;
							histCol[3] = colorMiddle;
							histCol[1] = histCol[3];
							histCol[6] = color2;
							histCol[4] = histCol[6];
							histCol[2] = histCol[4];
							histCol[7] = colorMiddle;
							histCol[5] = histCol[7];
							histCol[8] = color1;
							break;

						case GradientVariant.Variant4:
							histCol[0] = color2;
							histCol[3] = colorMiddle;
							histCol[1] = histCol[3];
							histCol[6] = color1;
							histCol[4] = histCol[6];
							histCol[2] = histCol[4];
							histCol[7] = colorMiddle;
							histCol[5] = histCol[7];
							histCol[8] = color2;
							break;
					}
					break;

				// Graded by column minus row instead. The top-right cell 2 and bottom-left cell 6
				// hold the end colors, and the main diagonal 0, 4, 8 holds the midpoint.
				case GradientStyle.DiagonalDown:
					switch(gradientDescription.m_nVariant)
					{
						case GradientVariant.Variant1:
							histCol[6] = color2;
							histCol[7] = colorQuarter2;
							histCol[3] = histCol[7];
							histCol[8] = colorMiddle;
							histCol[4] = histCol[8];
							histCol[0] = histCol[4];
							histCol[5] = colorQuarter1;
							histCol[1] = histCol[5];
							histCol[2] = color1;
							break;

						case GradientVariant.Variant2:
							histCol[6] = color1;
							histCol[7] = colorQuarter1;
							histCol[3] = histCol[7];
							histCol[8] = colorMiddle;
							histCol[4] = histCol[8];
							histCol[0] = histCol[4];
							histCol[5] = colorQuarter2;
							histCol[1] = histCol[5];
							histCol[2] = color2;
							break;

						case GradientVariant.Variant3:
							histCol[6] = color1;
							histCol[7] = colorMiddle;
							histCol[3] = histCol[7];
							histCol[8] = color2;
							histCol[4] = histCol[8];
							histCol[0] = histCol[4];
							histCol[5] = colorMiddle;
							histCol[1] = histCol[5];
							histCol[2] = color1;
							break;

						case GradientVariant.Variant4:
							histCol[6] = color2;
							histCol[7] = colorMiddle;
							histCol[3] = histCol[7];
							histCol[8] = color1;
							histCol[4] = histCol[8];
							histCol[0] = histCol[4];
							histCol[5] = colorMiddle;
							histCol[1] = histCol[5];
							histCol[2] = color2;
							break;
					}
					break;

				// Variant1 to Variant4 take corner cell 0, 2, 6 or 8 in turn and give it color1.
				// The L of three cells around that corner gets the midpoint and the other five
				// cells get color2, like the L bands of DrawFromCorner.
				case GradientStyle.FromCorner:
					switch(gradientDescription.m_nVariant)
					{
						case GradientVariant.Variant1:
							histCol[0] = color1;
							histCol[4] = colorMiddle;
							histCol[3] = histCol[4];
							histCol[1] = histCol[3];
							histCol[8] = color2;
							histCol[7] = histCol[8];
							histCol[6] = histCol[7];
							histCol[5] = histCol[6];
							histCol[2] = histCol[5];
							break;

						case GradientVariant.Variant2:
							histCol[2] = color1;
							histCol[5] = colorMiddle;
							histCol[1] = histCol[5];
							histCol[4] = histCol[1];
							histCol[7] = color2;
							histCol[3] = histCol[7];
							histCol[8] = histCol[3];
							histCol[0] = histCol[8];
							histCol[6] = histCol[0];
							break;

						case GradientVariant.Variant3:
							histCol[6] = color1;
							histCol[7] = colorMiddle;
							histCol[3] = histCol[7];
							histCol[4] = histCol[3];
							histCol[5] = color2;
							histCol[1] = histCol[5];
							histCol[8] = histCol[1];
							histCol[0] = histCol[8];
							histCol[2] = histCol[0];
							break;

						case GradientVariant.Variant4:
							histCol[8] = color1;
							histCol[7] = colorMiddle;
							histCol[4] = histCol[7];
							histCol[5] = histCol[4];
							histCol[0] = color2;
							histCol[2] = histCol[0];
							histCol[6] = histCol[2];
							histCol[1] = histCol[6];
							histCol[3] = histCol[1];
							break;
					}
					break;

				// Only the center cell 4 differs from the eight border cells. Variant3 and
				// Variant4 have no case here, so histCol keeps whatever an earlier call left in
				// it.
				case GradientStyle.FromCenter:
					switch(gradientDescription.m_nVariant)
					{
						case GradientVariant.Variant1:
							histCol[8] = color2;
							histCol[6] = histCol[8];
							histCol[2] = histCol[6];
							histCol[0] = histCol[2];
							histCol[7] = color2;
							histCol[5] = histCol[7];
							histCol[3] = histCol[5];
							histCol[1] = histCol[3];
							histCol[4] = color1;
							break;

						case GradientVariant.Variant2:
							histCol[8] = color1;
							histCol[6] = histCol[8];
							histCol[2] = histCol[6];
							histCol[0] = histCol[2];
							histCol[7] = color1;
							histCol[5] = histCol[7];
							histCol[3] = histCol[5];
							histCol[1] = histCol[3];
							histCol[4] = color2;
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Draws line using Graphics object.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="pt1">Start point.</param>
		/// <param name="pt2">End point.</param>
		/// <param name="rgbColor">Color.</param>
		protected void DrawLine(Graphics pGraphics, Point pt1, Point pt2, Color rgbColor)
		{
			// A one-pixel pen is created and disposed for every line, and the Draw methods call
			// this once or twice per row or column.
			Pen pen = new Pen(rgbColor, 1);
			pGraphics.DrawLine(pen, pt1, pt2);
			pen.Dispose();
		}
		
		/// <summary>
		/// Draws left-right gradient using lines.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="nSize">Size of the gradient.</param>
		protected void DrawHorizontal(Graphics pGraphics, int nSize)
		{
			// Paints full-width horizontal lines at rows 0 to nSize - 1, so the color changes from
			// top to bottom. For nSize 4, Variant1 rows get 0, 1/4, 1/2 and 3/4 of the way to
			// color2, so the last row never reaches color2 exactly.
			int i;
			int j;
			int nHalf;
			Color color;
			Color colorOuter;
			Color colorInner;
			Point point1;
			Point point2;

			// A variant other than the four handled here draws nothing, leaving the bitmap
			// unpainted.
			if(gradientDescription.m_nVariant == GradientVariant.Variant1
				|| gradientDescription.m_nVariant == GradientVariant.Variant2)
			{
				for(i = 0; i < nSize; i++)
				{
					// choose 2 colors to interpolate between
					if(gradientDescription.m_nVariant == GradientVariant.Variant1)
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);
					else
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor2, gradientDescription.m_rgbColor1);

					point1 = new Point(0, i);
					point2 = new Point(nSize, i);
					// draw line
					DrawLine(pGraphics, point1, point2, color);
				}
			}
			else if(gradientDescription.m_nVariant == GradientVariant.Variant3
				|| gradientDescription.m_nVariant == GradientVariant.Variant4)
			{
				// Variant3 and Variant4 mirror the gradient about row nHalf, with the outer color
				// at the edges and the inner color in the middle. For nSize 10, nHalf is 5: rows
				// 0..5 go from outer to inner, and rows 5..9 go back out with j 0..4, so row 9 is
				// 4/5 of the way to outer. Row nHalf is painted twice with the inner color.
				nHalf = nSize / 2;

				// choose 2 colors to interpolate between
				if(gradientDescription.m_nVariant == GradientVariant.Variant3)
				{
					colorOuter = gradientDescription.m_rgbColor1;
					colorInner = gradientDescription.m_rgbColor2;
				}
				else
				{
					colorOuter = gradientDescription.m_rgbColor2;
					colorInner = gradientDescription.m_rgbColor1;
				}

				// upper half, from the middle to the edge
				for(i = nHalf; i >= 0; i--)
				{
					color = InterpolateColor(i, nHalf, colorOuter, colorInner);
					point1 = new Point(0, i);
					point2 = new Point(nSize, i);
					// draw line
					DrawLine(pGraphics, point1, point2, color);
				}

				// lower half, from the middle to the edge
				for(i = nHalf, j = 0; i < nSize; i++, j++)
				{
					color = InterpolateColor(j, nHalf, colorInner, colorOuter);
					point1 = new Point(0, i);
					point2 = new Point(nSize, i);
					// draw line
					DrawLine(pGraphics, point1, point2, color);
				}
			}
		}

		/// <summary>
		/// Draws up-down gradient using lines.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="nSize">Size of the gradient.</param>
		protected void DrawVertical(Graphics pGraphics, int nSize)
		{
			// Same as DrawHorizontal with x and y swapped: full-height lines at columns 0 to nSize
			// - 1, so the color changes left to right with the same per-step arithmetic.
			int i;
			int j;
			int nHalf;
			Color color;
			Color colorOuter;
			Color colorInner;
			Point point1;
			Point point2;

			if(gradientDescription.m_nVariant == GradientVariant.Variant1 
				|| gradientDescription.m_nVariant == GradientVariant.Variant2) 
			{
				for(i = 0; i < nSize; i++) 
				{
					// choose 2 colors to interpolate between
					if(gradientDescription.m_nVariant == GradientVariant.Variant1) 
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);
					else 
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor2, gradientDescription.m_rgbColor1);

					point1 = new Point(i, 0); 
					point2 = new Point(i, nSize);
					// draw line
					DrawLine(pGraphics, point1, point2, color);
				}
			}
			else if(gradientDescription.m_nVariant == GradientVariant.Variant3 
				|| gradientDescription.m_nVariant == GradientVariant.Variant4)
			{
				// Mirrored about column nHalf, with the same step counts and edge colors as the
				// mirrored rows in DrawHorizontal.
				nHalf = nSize / 2;

				// choose 2 colors to interpolate between
				if(gradientDescription.m_nVariant == GradientVariant.Variant3)
				{
					colorOuter = gradientDescription.m_rgbColor1;
					colorInner = gradientDescription.m_rgbColor2;
				}
				else
				{
					colorOuter = gradientDescription.m_rgbColor2;
					colorInner = gradientDescription.m_rgbColor1;
				}

				// left half, from the middle to the edge
				for(i = nHalf; i >= 0; i--)
				{
					color = InterpolateColor(i, nHalf, colorOuter, colorInner);
					point1 = new Point(i, 0);
					point2 = new Point(i, nSize);
					// draw line
					DrawLine(pGraphics, point1, point2, color);
				}

				// right half, from the middle to the edge
				for(i = nHalf, j = 0; i < nSize; i++, j++)
				{
					color = InterpolateColor(j, nHalf, colorInner, colorOuter);
					point1 = new Point(i, 0);
					point2 = new Point(i, nSize);
					// draw line
					DrawLine(pGraphics, point1, point2, color);
				}
			}
		}

		/// <summary>
		/// Draws diagonal up gradient using lines.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="nSize">Size of the gradient.</param>
		protected void DrawDiagonalUp(Graphics pGraphics, int nSize)
		{
			// Fills the square with lines parallel to the anti-diagonal in two passes. The first
			// covers the upper-left triangle moving away from the top-left corner. The second
			// covers the lower-right triangle from the anti-diagonal toward the bottom-right
			// corner. In Variant1 this puts color1 at the top-left, the midpoint on the
			// anti-diagonal and color2 at the bottom-right.
			int i;
			Color color;
			Color colorMiddle;
			Color colorFrom1;
			Color colorTo1;
			Color colorFrom2;
			Color colorTo2;
			Point point1;
			Point point2;

			// Variants outside the four cases keep default(Color), which InterpolateColor turns
			// into opaque black because it uses only R, G and B.
			colorFrom1 = default(Color);
			colorTo1 = default(Color);
			colorFrom2 = default(Color);
			colorTo2 = default(Color);

			// choose the colors of both halves
            switch(gradientDescription.m_nVariant) 
            {
				case GradientVariant.Variant1:
					// colorMiddle is computed per channel by InterpolateColor, so it is opaque and
					// can differ by one from MeanColor's average. Example: R 200 to 0 gives 101
					// here but 100 from MeanColor.
					colorMiddle = InterpolateColor(1, 2, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);
					colorFrom1 = gradientDescription.m_rgbColor1;
					colorTo1 = colorMiddle;
					colorFrom2 = colorMiddle;
					colorTo2 = gradientDescription.m_rgbColor2;
					break;

				case GradientVariant.Variant2:
					colorMiddle = InterpolateColor(1, 2, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);
					colorFrom1 = gradientDescription.m_rgbColor2;
					colorTo1 = colorMiddle;
					colorFrom2 = colorMiddle;
					colorTo2 = gradientDescription.m_rgbColor1;
					break;

				// Variant3 and Variant4 go out and back: the first pass runs from one color to the
				// other and the second returns. This leaves the second-listed color along the
				// anti-diagonal and the first at both far corners.
				case GradientVariant.Variant3:
					colorFrom1 = gradientDescription.m_rgbColor1;
					colorTo1 = gradientDescription.m_rgbColor2;
					colorFrom2 = gradientDescription.m_rgbColor2;
					colorTo2 = gradientDescription.m_rgbColor1;
					break;

				case GradientVariant.Variant4:
					colorFrom1 = gradientDescription.m_rgbColor2;
					colorTo1 = gradientDescription.m_rgbColor1;
					colorFrom2 = gradientDescription.m_rgbColor1;
					colorTo2 = gradientDescription.m_rgbColor2;
					break;
			}

			// draw the upper-left half of the gradient
            for(i = 0; i < nSize; i++) 
            {
				// Step i of nSize is i/nSize of the way from colorFrom1 to colorTo1; the line from
				// (0, i) to (i + 1, -1) ends one row above the bitmap so it crosses the whole top
				// edge.
				color = InterpolateColor(i, nSize, colorFrom1, colorTo1);
				point1 = new Point(0, i);
				point2 = new Point(i + 1, -1);
                // draw line
				DrawLine(pGraphics, point1, point2, color);
			}

			// draw the lower-right half of the gradient
			for(i = 0; i < nSize; i++) 
			{
				color = InterpolateColor(i, nSize, colorFrom2, colorTo2);
				// Each line runs from column i on the bottom row to row i on the right edge. At i
				// = 0 this is the anti-diagonal itself, and rising i moves the line toward the
				// bottom-right corner, shading from colorFrom2 to colorTo2.
				point1 = new Point(i, nSize - 1);
				point2 = new Point(nSize, i); 
				// draw line
				DrawLine(pGraphics, point1, point2, color);
			}
		}

		/// <summary>
		/// Draws diagonal down gradient using lines.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="nSize">Size of the gradient.</param>
		protected void DrawDiagonalDown(Graphics pGraphics, int nSize)
		{
			// One loop paints both triangles: i falls from nSize to 0 while j = nSize - i rises.
			// Each step draws one line in the upper-right triangle and its counterpart in the
			// lower-left, both parallel to the main diagonal. Because i reaches 0 inclusive, the
			// loop runs nSize + 1 times.
			int i;
			int j;
			Color color;
			Color colorMiddle;
			Color colorFrom1;
			Color colorTo1;
			Color colorFrom2;
			Color colorTo2;
			Point point1;
			Point point2;

			colorFrom1 = default(Color);
			colorTo1 = default(Color);
			colorFrom2 = default(Color);
			colorTo2 = default(Color);

			// choose the colors of both halves
            switch(gradientDescription.m_nVariant) 
            {
				case GradientVariant.Variant1:
					// Here colorTo1 and colorTo2 are the far-corner colors and colorFrom1 and
					// colorFrom2 the diagonal colors. Variant1 puts color1 at the top-right, the
					// midpoint on the main diagonal and color2 at the bottom-left.
					colorMiddle = InterpolateColor(1, 2, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);
					colorTo1 = gradientDescription.m_rgbColor1;
					colorFrom1 = colorMiddle;
					colorFrom2 = colorMiddle;
					colorTo2 = gradientDescription.m_rgbColor2;
					break;

				case GradientVariant.Variant2:
					colorMiddle = InterpolateColor(1, 2, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);
					colorTo1 = gradientDescription.m_rgbColor2;
					colorFrom1 = colorMiddle;
					colorFrom2 = colorMiddle;
					colorTo2 = gradientDescription.m_rgbColor1;
					break;

				case GradientVariant.Variant3:
					colorTo1 = gradientDescription.m_rgbColor1;
					colorFrom1 = gradientDescription.m_rgbColor2;
					colorFrom2 = gradientDescription.m_rgbColor2;
					colorTo2 = gradientDescription.m_rgbColor1;
					break;

				case GradientVariant.Variant4:
					colorTo1 = gradientDescription.m_rgbColor2;
					colorFrom1 = gradientDescription.m_rgbColor1;
					colorFrom2 = gradientDescription.m_rgbColor1;
					colorTo2 = gradientDescription.m_rgbColor2;
					break;
			}

			// draw gradient
			for(i = nSize, j = 0; i >= 0; i--, j++) 
			{
				// The line runs from (i, 0) on the top edge to (nSize, j) on the right edge. At i
				// = nSize it is the top-right corner point in colorTo1; at i = 0 it is the main
				// diagonal in colorFrom1. Example nSize 4, i 3: line (3,0)-(4,1), 3/4 of the way
				// to colorTo1.
				color = InterpolateColor(i, nSize, colorFrom1, colorTo1);
				point1 = new Point(i, 0);
				point2 = new Point(nSize, j); 
				// draw line
				DrawLine(pGraphics, point1, point2, color);

				// Mirror in the lower-left triangle, from (0, i) on the left edge to (j, nSize) on
				// the bottom edge. At i = 0 both lines cover the main diagonal, and this second
				// one, in colorFrom2, is drawn last.
				color = InterpolateColor(i, nSize, colorFrom2, colorTo2);
				point1 = new Point(0, i);
				point2 = new Point(j, nSize); 
				// draw line
				DrawLine(pGraphics, point1, point2, color);
			}
		}

		/// <summary>
		/// Draws from corner gradient using lines.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="nSize">Size of the gradient.</param>
		protected void DrawFromCorner(Graphics pGraphics, int nSize)
		{
			// Each step draws an L of one horizontal and one vertical segment meeting on a
			// diagonal, so every L is a ring at a fixed offset from one corner. Variant1 to
			// Variant4 center on the top-left, top-right, bottom-left and bottom-right corners,
			// with color1 at the corner and color2 toward the far edges.
			int i;
			int j;
			Color color;
			Point point1;
			Point point2;

            switch(gradientDescription.m_nVariant) 
            {
                case GradientVariant.Variant1:
					for(i = 0; i < nSize; i++)
					{
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);

						// Row i runs from the left edge to the diagonal, then column i from the
						// diagonal up past the top edge. Pixel (x, y) thus takes step max(x, y).
						// Example nSize 4: pixel (1, 3) lies on row 3 and is 3/4 of the way to
						// color2.
						point1 = new Point(0, i);
						point2 = new Point(i, i);
						// draw line
						DrawLine(pGraphics, point1, point2, color);

						point1 = new Point(i, i);
						point2 = new Point(i, -1);
						// draw line
						DrawLine(pGraphics, point1, point2, color);
					}
                    break;

                case GradientVariant.Variant2:
					// i counts down from nSize while j counts up, so the L at column i and row j
					// sits nSize - i from the top-right corner. Step i of nSize is color1 at i =
					// nSize and moves toward color2 as i falls. The loop stops before i reaches 0.
					for(i = nSize, j = 0; i > 0; i--, j++)
					{
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor2, gradientDescription.m_rgbColor1);

						point1 = new Point(i, 0);
						point2 = new Point(i, j);
						// draw line
						DrawLine(pGraphics, point1, point2, color);

						point1 = new Point(i, j);
						point2 = new Point(nSize, j);
						// draw line
						DrawLine(pGraphics, point1, point2, color);
					}
					break;

				case GradientVariant.Variant3:
					// j starts at nSize and falls, so row j and column i form Ls around the
					// bottom-left corner, with color1 at i = 0 shading toward color2.
					for(i = 0, j = nSize; i < nSize; i++, j--)
					{
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor1, gradientDescription.m_rgbColor2);

						point1 = new Point(0, j);
						point2 = new Point(i, j);
						// draw line
						DrawLine(pGraphics, point1, point2, color);

						point1 = new Point(i, j);
						point2 = new Point(i, nSize);
						// draw line
						DrawLine(pGraphics, point1, point2, color);
					}
					break;

				case GradientVariant.Variant4:
					// i falls from nSize to 0 inclusive. Row i runs from the right edge to the
					// diagonal and column i from the diagonal down to the bottom, giving color1 at
					// the bottom-right and color2 at i = 0, the top-left pixel.
					for(i = nSize; i >= 0; i--)
					{
						color = InterpolateColor(i, nSize, gradientDescription.m_rgbColor2, gradientDescription.m_rgbColor1);

						point1 = new Point(nSize, i);
						point2 = new Point(i, i);
						// draw line
						DrawLine(pGraphics, point1, point2, color);

						point1 = new Point(i, i);
						point2 = new Point(i, nSize);
						// draw line
						DrawLine(pGraphics, point1, point2, color);
					}
					break;
			}
		}

		/// <summary>
		/// Draws from center gradient using rectangles.
		/// </summary>
		/// <param name="pGraphics">Pointer to the graphics object.</param>
		/// <param name="nSize">Size of the gradient.</param>
		protected void DrawFromCenter(Graphics pGraphics, int nSize)
		{
			// Paints concentric solid squares from the outside in, so each smaller square
			// overwrites the center of the one before it.
			int i;
			int j;
			int l;
            int l2;
			int nExtent;
			int nOffset;
			int nDelta;
            SolidBrush brshGrad;
			Color color;
			Color colorInner;
			Color colorOuter;

			colorInner = default(Color);
			colorOuter = default(Color);
            // Both branches set l, j and l2 to (nSize + 1) / 2 with integer division, so nSize 10
            // gives 5 and nSize 11 gives 6. For odd sizes the first square is one pixel wider than
            // the bitmap and is clipped.
            if((nSize % 2)==0)
            {
                l = (nSize + 1) / 2;
                j = l;
                l2 = l;
            }
            else 
            {
                l = (nSize + 1) / 2;
                j = l;
                l2 = l;
            }

            // Variants other than 1 and 2 keep default(Color) for both colors, which
            // InterpolateColor turns into opaque black.
            switch(gradientDescription.m_nVariant)
            {
                case GradientVariant.Variant1:
                    colorInner = gradientDescription.m_rgbColor1;
                    colorOuter = gradientDescription.m_rgbColor2;
                    break;

                case GradientVariant.Variant2:
					colorInner = gradientDescription.m_rgbColor2;
					colorOuter = gradientDescription.m_rgbColor1;
					break;
            }

			// Starting at j, the loop runs j + 1 times, down to i = 0.
			i = j;
			if(j >= 0)
			{
				nOffset = l2 - j;
				nDelta = j - l2;
				do
				{
					// Step i of j runs from colorOuter at i = j (the outermost square) to
					// colorInner at i = 0. The square at i = 0 has zero size, so the innermost
					// visible square is 1/j of the way toward colorOuter. Example nSize 10: i = 2
					// fills a 4x4 square at offset 3 with 2/5 of the way toward colorOuter.
					color = InterpolateColor(i, j, colorInner, colorOuter);

					brshGrad = new SolidBrush(color);
					nExtent = 2 * i;
					// Both offsets start at l2 - j, which is 0, so nDelta is 0 and the rectangle
					// at step i spans from nOffset to nOffset + 2 * i. For nSize 10: l2 = 5,
					// first rectangle 0..10 wide, last (i = 0) starts at 5 and is 0 wide.
					pGraphics.FillRectangle(brshGrad, nOffset, nDelta + nOffset, nExtent, nDelta + nExtent);
					brshGrad.Dispose();

					// i falls and nOffset rises by one each step, so each square is two pixels
					// smaller and inset one pixel on every side, keeping it centered on the
					// previous one.
					i--;
					nOffset++;
				} while(i >= 0);
			}
		}
	}
}
