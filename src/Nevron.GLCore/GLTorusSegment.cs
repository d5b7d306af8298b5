using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLTorusSegment.
	/// </summary>
	public partial class GLTorusSegment : GLSegmentPrimitive
	{
#region Fields
		/// <summary>
		/// The external radius.
		/// </summary>
        public float	m_fRadius1;
		/// <summary>
		/// The internal radius.
		/// </summary>
        public float	m_fRadius2 ;
		/// <summary>
		/// The segment resolution.
		/// </summary>
		protected int		m_nLevelOfDetail;
		/// <summary>
		/// The angle begin.
		/// </summary>
		protected float m_fAngleRangeBegin;
		/// <summary>
		/// The angle end.
		/// </summary>
		protected float m_fAngleRangeEnd;
#endregion

#region Public overridden
		/// <summary>
		/// Renders the torus segment using the device properties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		override public void Render()
		{
			// One step is PI / LevelOfDetail, so 10 gives PI/10 (18 degrees), and a half turn
			// takes 10 steps.
			float fIncrement = _GetLevelOfDetailAngle();
			
			float	fStartAngle;
			float	fEndAngle = m_fAngleBegin;
			
			fStartAngle= fEndAngle + fIncrement;

			if(s_pGLLight.CurrentTexture == null)
			{
				// Full steps run while they fit; the last, possibly shorter, step below closes
				// exactly at m_fAngleEnd so the segment never overshoots.
				while (fStartAngle < m_fAngleEnd)
				{
					_Build(fEndAngle,fStartAngle);

					fEndAngle = fStartAngle;
					fStartAngle += fIncrement;
				}
				
				_Build(fEndAngle,m_fAngleEnd);

				_BuildBeginEdge();
				_BuildEndEdge();
			}
			else
			{
				// With a texture bound, texture coordinates come from generation planes, so the
				// planes must be set before any slice is built.
				GLTextureRenderer.BeginTextureRender(s_nTextureDimension);
				_BuildTextureGenerationPlanes();
				
				while (fStartAngle < m_fAngleEnd)
				{
					_Build(fEndAngle,fStartAngle);

					fEndAngle = fStartAngle;
					fStartAngle += fIncrement;
				}
				
				_Build(fEndAngle,m_fAngleEnd);
				
				// Each edge face gets its material from its own angle, so begin and end are set up
				// separately, right before each edge is drawn.
				_FrontMaterialSetup(m_fAngleBegin);
				_BuildBeginEdge();
				_FrontMaterialSetup(m_fAngleEnd);
				_BuildEndEdge();
			}
		}
		/// <summary>
		/// Sets the angle range.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void _SetAngleRange(float fBegin, float fEnd)
		{
			m_fAngleRangeBegin= fBegin;
			m_fAngleRangeEnd= fEnd;
		}
		/// <summary>
		/// Gets or sets the level of detail of the envelope.
		/// </summary>
		public int LevelOfDetail
		{
			get
			{
				return m_nLevelOfDetail;
			}
			set
			{
				// Clamped to 1..200; zero would divide by zero in _GetLevelOfDetailAngle.
				if(value <= 0)
					value=1;
				else if(value > 200)
					value=200;

				m_nLevelOfDetail = value;
			}
		}
#endregion
#region Private
		/// <summary>
		/// Gets the level of detail angle.
		/// </summary>
		/// <returns></returns>
		protected float _GetLevelOfDetailAngle()
		{
			return (float)Math.PI /(float)m_nLevelOfDetail;
		}
#endregion
	}
}
