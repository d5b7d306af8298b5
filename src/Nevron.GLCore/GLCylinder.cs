using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLCylinder is a 3d primitive, that represents a solid cylinder. The cylinder has flat color, texture coordinates and normals per vertex.
	/// In design mode it checks for normals. If the normals of the vertices are not 
	/// specified when CalcNormals is called the primitive is coloured by calculating simple face normals (GL_FLAT).
	/// The start and end positions define the axis of the cylinder.
	/// If a negative cordinate is specified as part of the position it is transformed into 
	/// 2 * StartPosition.z - |coordinate|.
	/// </summary>
	public partial class GLCylinder : GLAxisParallelPrimitive
	{
		/// <summary>
		/// Renders the cylinder
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override unsafe void Render()
		{
			// Check if a texture is specified and draw it
			if (lIl1l11.CurrentTexture == null)
			{
				// enable correct environment for non textured
				Module1.nq(lIlI1ll);

				// Generate the vertices
				l1III1lI();

				// End caps are drawn only when m_bDrawTaps is set.
				if(m_bDrawTaps == true)
				{
					l1III11l();
				}
			}
			else
			{
				// enable correct environment for textured drawing
				Module1.nq(lIlI1ll);

				// Generate the vertices
				l1III111();
				l1III1lI();

				if(m_bDrawTaps == true)
				{
					l1III11I();
					l1III11l();
				}
			}
		}

		/// <summary>
		/// Renders the border of the cylinder.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RenderBorder()
		{
			// The border outline is drawn with the same segment angle as the body.
			float fDelta = GetAngleStep();

			// When this flag is set, the border is drawn once between the two calls around it,
			// then drawn again below.
			if (lIl1l11.l1I1III == true)
			{
				l1Ill1I1();

				l1III1Il(fDelta);

				l1Ill1II();
			}

			l1III1Il(fDelta);
		}

		/// <summary>
		/// Tessellation level kept within 1..255.
		/// </summary>
		public int LevelOfDetail
		{
			get
			{
				return m_nLevelOfDetail;
			}

			set
			{
				if (value <= 0)
				{
					value = 1;
				}
				else if (value > 255)
				{
					value = 255;
				}

				m_nLevelOfDetail = value;
			}
		}

		public bool	m_bDrawTaps = false;
		
		/// <summary>
		/// Stays 0 until the setter runs, and GetAngleStep divides by it.
		/// </summary>
		protected int					m_nLevelOfDetail = 0;

		protected float GetAngleStep()
		{
			return (float)Math.PI / m_nLevelOfDetail;
		}

	} // End of class GLCylinder
} // NevronGLCore
