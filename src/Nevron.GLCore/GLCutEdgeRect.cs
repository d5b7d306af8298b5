namespace Nevron.GLCore
{
	/// <summary>
	/// GLCutEdgeRect is a 3d primitive, that represents a solid rectangle. The EdgePercent specifies how much of the rectangle is to be cut.
	/// This primitive is 3d and thus it needs at least normals for each vertex so that it can be coloured (or use 2d textures). 
	/// In design mode it checks for normals. If the normals of the vertices are not 
	/// specified when CalcNormals is called the primitive is coloured by calculating simple face normals (GL_FLAT).
	/// The start position is the center of the first polygon, also a vector pointing where the first corner will be is extracted. The end
	/// position defines the other 3 points relative to the start position, the last corner is a*end-position. 
	/// If a negative cordinate is specified as part of the position it is transformed into 
	/// 2 * StartPosition.z - |coordinate|.
	/// </summary>
	public class GLCutEdgeRect : GLAxisParallelPrimitive
	{
		public float	EdgePercent
		{
			set
			{
				m_fEdgePercent = value;
			}

			get
			{
				return m_fEdgePercent;
			}
		}

		protected float				m_fEdgePercent = 0;

		/// <summary>
		/// The cut is EdgePercent * 2 percent of the smaller half side, capped at that half side,
		/// e.g. 100 by 40 with 50 percent gives 20 * 0.02 * 50 = 20.
		/// </summary>
		protected float GetCutEdge()
		{
			float	fCutEdge;
			float	fHalfWidth = Dimensions.x * 0.5f;
			float	fHalfHeight = Dimensions.y * 0.5f;

			if (fHalfWidth > fHalfHeight)
			{
				fCutEdge = m_fEdgePercent * fHalfHeight * 0.02f;
				if (fCutEdge > fHalfHeight)
				{
					fCutEdge = fHalfHeight;
				}
			}
			else
			{
				fCutEdge = m_fEdgePercent * fHalfWidth * 0.02f;
				if (fCutEdge > fHalfWidth)
				{
					fCutEdge = fHalfWidth;
				}
			}

			return fCutEdge;
		}
	};

} // NevronGLCore
