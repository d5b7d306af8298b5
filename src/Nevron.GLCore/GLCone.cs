using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLCone is a 3d primitive, that represents a solid cone. The cone has flat color, texture coordinates and normals per vertex.
	/// The apex of the cone is the start position. The end position defines a vector, which is the base of the cone.
	/// If no texture is attached the design mode checks for normals. If the normals of the vertices are 
	/// not specified when CalcNormals is called the primitive is coloured by calculating simple face normals (GL_FLAT).
	/// If a negative coordinate is specified as part of the position it is transformed into 
	/// 2 * StartPosition.z - |coordinate|.
	/// </summary>
	public partial class GLCone : GLAxisParallelPrimitive
	{
		/// <summary>
		/// Renders the cone
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override unsafe void Render()
		{
			// Check if a texture is specified and draw it
			if (lIl1l11.CurrentTexture != null)
			{
				// enable correct environment for textured drawing
				Module1.nq(lIlI1ll);

				// Generate the vertices
				l1IIl1l1();
				l1IIl111();

				Module1.nr(lIlI1ll);

				// Adjust the texture coordinates
				l1IIl1lI();

				// Drawing is finished -> disable texturing
				l1IIl11I();
			}
			else
			{
				l1IIl11l();
			}
		}

		/// <summary>
		/// Sets how finely the cone is tessellated, kept within 1..85.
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
				else if (value > 85)
				{
					value = 85;
				}

				m_nLevelOfDetail = value;
			}
		}

		/// <summary>
		/// Stays 0 until the setter runs, and GetAngleStep divides by it.
		/// </summary>
		protected int					m_nLevelOfDetail = 0;

		protected float GetAngleStep()
		{
			// Angle per segment, e.g. a level of detail of 4 gives PI / 4.
			return (float)Math.PI / m_nLevelOfDetail;
		}
	};

} // NevronGLCore
