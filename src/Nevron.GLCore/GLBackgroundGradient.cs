using System;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Nevron.GLCore
{
	#region ENUM GradientStyle
	/// <summary>
	/// An enumeration that defines styles used in the NGradient control.
	/// </summary>
	public enum GradientStyle
	{
		/// <summary>
		/// The gradient is horizontal.
		/// </summary>
		Horizontal = 0,
		/// <summary>
		/// The gradient is vertical.
		/// </summary>
		Vertical = 1,
		/// <summary>
		/// The gradient is diagonal up starting form the left bottom corner.
		/// </summary>
		DiagonalUp = 2,
		/// <summary>
		/// The gradient is diagonal down starting form the right bottom corner.
		/// </summary>
		DiagonalDown = 3,
		/// <summary>
		/// The gradient is diagonal to the corner specified by the variant member.
		/// </summary>
		FromCorner = 4,
		/// <summary>
		/// The gradient starts form the center and extends outward in all directions.
		/// </summary>
		FromCenter = 5
	}
	#endregion

	#region ENUM GradientVariant
	/// <summary>
	/// An enumeration that defines gradient varints used in the NGradient control.
	/// </summary>
	public enum GradientVariant
	{
		/// <summary>
		/// The first variant.
		/// </summary>
		Variant1 = 0,
		/// <summary>
		/// The second variant.
		/// </summary>
		Variant2 = 1,
		/// <summary>
		/// The third variant.
		/// </summary>
		Variant3 = 2,
		/// <summary>
		/// The fourth variant.
		/// </summary>
		Variant4 = 3
	}
	#endregion

	#region GLGradientDescription
	/// <summary>
	/// Value type holding the style, variant and two end colours that describe a background
	/// gradient.
	/// </summary>
	public struct GLGradientDescription 
	{
	
		#region Operators
		/// <summary>
		/// Two descriptions are equal only when style, variant and both colours all match; any
		/// single difference gives false.
		/// </summary>
		public static bool op_Equality(ref GLGradientDescription rOp1, ref GLGradientDescription rOp2)
		{
			if(
				rOp1.m_nStyle != rOp2.m_nStyle ||
				rOp1.m_nVariant != rOp2.m_nVariant ||
				rOp1.m_rgbColor1 != rOp2.m_rgbColor1 ||
				rOp1.m_rgbColor2 != rOp2.m_rgbColor2)
			{
				return false;
			}

			return true;
		}
		/// <summary>
		/// Copies all four fields from rOp2 into rOp1 and returns a reference to rOp1, so calls can
		/// be chained.
		/// </summary>
		public static ref GLGradientDescription op_Assign(ref GLGradientDescription rOp1, ref GLGradientDescription rOp2)
		{
			rOp1.m_nStyle = rOp2.m_nStyle;
			rOp1.m_nVariant = rOp2.m_nVariant;
			rOp1.m_rgbColor1 = rOp2.m_rgbColor1;
			rOp1.m_rgbColor2 = rOp2.m_rgbColor2;
			
			return ref rOp1;
		}
		#endregion

		#region Fields
		public GradientStyle m_nStyle;
		public GradientVariant m_nVariant;
		public Color m_rgbColor1;
		public Color m_rgbColor2;
		#endregion
	
	};
	#endregion

	#region GLBackgroundGradient
	/// <summary>
	/// A background implementation which uses a gradient to paint the background.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLBackgroundGradient : GLBackground
	{
		#region Data
		protected GLGradientDescription m_GradientDesc;
		protected PointF[] m_arrSeams;
		protected unsafe GL_Background_Gradient* m_pGradientBkg;
		protected unsafe GL_Background_Gradient* m_pGradientBkgColors;
		protected int[] m_arrGradColorIndices;

		protected static GLNativeTexture s_main_texture;
		#endregion

		#region CGLBackgroundGradient: Construction / Destruction
		/// <summary>
		/// Releases the resources associated with this instance
		/// </summary>
		public override void Dispose()
		{
			// Finalization is suppressed before freeing, so the native gradient buffers are
			// released only through this call.
			GC.SuppressFinalize(this);
			Clear();
		}
		/// <summary>
		/// Releases the internal resources associated with this instance.
		/// </summary>
		unsafe protected void Clear()
		{
			//free memory allocated for the gradient
			if(m_pGradientBkg != null)
			{
				// Each pointer is set to null after freeing, so a second Clear or Dispose skips it
				// instead of freeing twice.
				Module1.FreeMemory(m_pGradientBkg);
				m_pGradientBkg = null;
			}

			//free memory allocated for the bkg colors
			if(m_pGradientBkgColors != null)
			{
				Module1.FreeMemory(m_pGradientBkgColors);
				m_pGradientBkgColors = null;
			}
		}
		#endregion

		#region CGLBackgroundGradient: Implementation
		/// <summary>
		/// Fills a 3x3 grid of nine points over the surface, row by row: corners, edge midpoints
		/// and centre. For an 800x600 surface the middle row is at y = 300 and the middle column at
		/// x = 400. m_arrSeams must already hold at least nine elements.
		/// </summary>
		protected void SetSeams()
		{
			//get surface dimensions
			Size ClientSize = m_pDevice.RenderSurface.SurfaceDimensions;

			//viewport dimensions
			float fW = ClientSize.Width;
			float fH = ClientSize.Height;

			//seam dimensions
			float fSeamW = ClientSize.Width * 0.5f;
			// Works out to half the height, e.g. -300 + 600 = 300 for a height of 600.
			float fSeamH = -ClientSize.Height * 0.5f + ClientSize.Height;
						
			m_arrSeams[0].X = 0.0f; m_arrSeams[0].Y = 0.0f;
			m_arrSeams[1].X = fSeamW; m_arrSeams[1].Y = 0.0f;
			m_arrSeams[2].X = fW; m_arrSeams[2].Y = 0.0f;

			m_arrSeams[3].X = 0.0f; m_arrSeams[3].Y = fSeamH;
			m_arrSeams[4].X = fSeamW; m_arrSeams[4].Y = fSeamH;
			m_arrSeams[5].X = fW; m_arrSeams[5].Y = fSeamH;

			m_arrSeams[6].X = 0.0f; m_arrSeams[6].Y = fH;
			m_arrSeams[7].X = fSeamW; m_arrSeams[7].Y = fH;
			m_arrSeams[8].X = fW; m_arrSeams[8].Y = fH;
		}
		/// <summary>
		/// Picks, for each of the four corners, which of the two gradient colours (0 or 1) it
		/// starts from. The array is reallocated on every call.
		/// </summary>
		protected unsafe void SetGradientIndices()
		{
			//allocate the color index for each corner
			m_arrGradColorIndices = new int[4];
 
			switch (m_GradientDesc.m_nStyle)
			{
				case GradientStyle.Horizontal:
					m_arrGradColorIndices[3] = 0;
					m_arrGradColorIndices[2] = 0;
					m_arrGradColorIndices[1] = 0;
					m_arrGradColorIndices[0] = 0;
					break;
				case GradientStyle.Vertical:
					m_arrGradColorIndices[3] = 0;
					m_arrGradColorIndices[2] = 0;
					m_arrGradColorIndices[1] = 0;
					m_arrGradColorIndices[0] = 0;
					break;
				case GradientStyle.DiagonalUp:
					//   *A----B/
					//    |___/|
					//    |  / |
					//   C|/__D*
 
					//   A = 0, B = 1, C = 2, D = 3
					m_arrGradColorIndices[3] = 0;
					m_arrGradColorIndices[2] = 0;
					m_arrGradColorIndices[1] = 0;
					m_arrGradColorIndices[0] = 0;
					break;
				case GradientStyle.DiagonalDown:
					//   *A----B/
					//    |___/|
					//    |  / |
					//   C|/__D*
 
					//   A = 0, B = 1, C = 2, D = 3
					m_arrGradColorIndices[3] = 1;
					m_arrGradColorIndices[2] = 1;
					m_arrGradColorIndices[1] = 1;
					m_arrGradColorIndices[0] = 1;
					break;
				case GradientStyle.FromCorner:
					// Variants 1 and 4 start every corner from the second colour; variants 2 and 3
					// start from the first.
					if(m_GradientDesc.m_nVariant == GradientVariant.Variant1 || 
						m_GradientDesc.m_nVariant == GradientVariant.Variant4)
					{
						m_arrGradColorIndices[3] = 1;
						m_arrGradColorIndices[2] = 1;
						m_arrGradColorIndices[1] = 1;
						m_arrGradColorIndices[0] = 1;
					}
					else
					{
						m_arrGradColorIndices[3] = 0;
						m_arrGradColorIndices[2] = 0;
						m_arrGradColorIndices[1] = 0;
						m_arrGradColorIndices[0] = 0;
					}
					break;
				// FromCenter is the only style that mixes colours: corners 0 and 3 take colour 1,
				// corners 1 and 2 take colour 0.
				case GradientStyle.FromCenter:
					m_arrGradColorIndices[3] = 1;
					m_arrGradColorIndices[0] = 1;
					m_arrGradColorIndices[2] = 0;
					m_arrGradColorIndices[1] = 0;
					break;
			}
		}
		#endregion
	}
	#endregion
       
}
