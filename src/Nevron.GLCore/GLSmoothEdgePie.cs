using System;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLSmoothEdgePie.
	/// </summary>
	public class GLSmoothEdgePie : GLTorusSegment
	{
#region Fields
		/// <summary>
		/// The runtime radius.
		/// </summary>
		public	float		m_fRadius;
		/// <summary>
		/// The depth.
		/// </summary>
		public	float		m_fDepth;
		/// <summary>
		/// The percent of the edge from the whole pie.
		/// </summary>
		protected int m_nEdgePercent;
#endregion

#region Public
		/// <summary>
		/// Gest or set the edge percent of the width.
		/// </summary>
		public int EdgePercent
		{
			get
			{
				return m_nEdgePercent;
			}
			set
			{
				// Clamped to 0..50 percent, since two edges each over half the width would
				// overlap.
				if(value < 0)
					value = 0;
				else if(value > 50)
					value = 50;

				m_nEdgePercent = value;
			}
		}
#endregion
#region Protected
		/// <summary>
		/// Builds the middle planes.
		/// </summary>
		/// <param name="fIncrementAngle"></param>
		protected void _BuildNormalsMiddlePlanes(float fIncrementAngle)
		{
			float fAngle = m_fAngleBegin;
			
			float fEnd = fAngle + fIncrementAngle;

			// Same stepping as Render: full steps while they fit, then a closing step that ends
			// exactly at m_fAngleEnd.
			if(fEnd < m_fAngleEnd)
				while(fEnd < m_fAngleEnd)
				{
					_Build(fAngle,fEnd);
					fAngle = fEnd;
					fEnd += fIncrementAngle;
				}
			_Build(fAngle,m_fAngleEnd);
		}
		/// <summary>
		/// Builds the begin rect.
		/// </summary>
		protected void _BuildBeginRect()
		{
			// The depth is split into four z levels: the outer faces at plus and minus half depth,
			// and the inner ones pulled in by m_fRadius2. With depth 10 and m_fRadius2 2 they are
			// Center.z plus 5, 3, -3 and -5.
			float db = m_fDepth * 0.5f;
				
			float fz1 = Center.z + db;
			float fz2 = Center.z + (db - m_fRadius2);
		
			float fz3 = Center.z - (db - m_fRadius2);
			float fz4 = Center.z - db;
			
			float fxcosa = (float)Math.Cos (m_fAngleBegin);
			float fxsina = (float)Math.Sin (m_fAngleBegin);
			
			// Despite the names, fY values are x coordinates and fX values are y coordinates.
			float fY1 = Center.x + m_fRadius1 * fxcosa;
			float fX1 = Center.y + m_fRadius1 * fxsina;

			float fY2 = Center.x + m_fRadius * fxcosa;
			float fX2 = Center.y + m_fRadius * fxsina;

			// The begin face normal points a quarter turn behind the start angle, out of the
			// slice.
			float fAngle = m_fAngleBegin - (float)Math.PI/2;

			Gl.glNormal3f((float)Math.Cos(fAngle),(float)Math.Sin(fAngle),0);
			Gl.glBegin(Gl.GL_QUADS);
				// Three quads run from the center to m_fRadius1 over the three depth bands; the
				// fourth quad spans m_fRadius1 to m_fRadius over the middle band only.
				Gl.glVertex3f(Center.x,	Center.y, fz2);
				Gl.glVertex3f(fY1,		fX1, fz2);
				Gl.glVertex3f(fY1,		fX1, fz1);
				Gl.glVertex3f(Center.x,	Center.y, fz1);

				Gl.glVertex3f(Center.x,	Center.y, fz3);
				Gl.glVertex3f(fY1,		fX1, fz3);
				Gl.glVertex3f(fY1,		fX1, fz2);
				Gl.glVertex3f(Center.x,	Center.y, fz2);

				Gl.glVertex3f(Center.x,	Center.y, fz4);
				Gl.glVertex3f(fY1,		fX1, fz4);
				Gl.glVertex3f(fY1,		fX1, fz3);
				Gl.glVertex3f(Center.x,	Center.y, fz3);

				Gl.glVertex3f(fY1,		fX1, fz3);
				Gl.glVertex3f(fY2,		fX2, fz3);
				Gl.glVertex3f(fY2,		fX2, fz2);
				Gl.glVertex3f(fY1,		fX1, fz2);
			Gl.glEnd();
		}
		/// <summary>
		/// Builds the end rect.
		/// </summary>
		protected void _BuildEndRect()
		{
			float db = m_fDepth * 0.5f;
				
			float fz1 = Center.z + db;
			float fz2 = Center.z + (db - m_fRadius2);
		
			float fz3 = Center.z - (db - m_fRadius2);
			float fz4 = Center.z - db;
			
			float fxcosa = (float)Math.Cos (m_fAngleEnd);
			float fxsina = (float)Math.Sin (m_fAngleEnd);
			
			float fY1 = Center.x + m_fRadius1 * fxcosa;
			float fX1 = Center.y + m_fRadius1 * fxsina;

			float fY2 = Center.x + m_fRadius * fxcosa;
			float fX2 = Center.y + m_fRadius * fxsina;

			// The end face normal points a quarter turn past the end angle, the opposite way from
			// the begin face.
			float fAngle = m_fAngleEnd + (float)Math.PI/2;

			Gl.glNormal3f((float)Math.Cos(fAngle),(float)Math.Sin(fAngle),0);
			Gl.glBegin(Gl.GL_QUADS);
				// The vertices run in the reverse order of the begin face, so the winding matches
				// the flipped normal.
				Gl.glVertex3f(Center.x,	Center.y, fz1);
				Gl.glVertex3f(fY1,		fX1, fz1);
				Gl.glVertex3f(fY1,		fX1, fz2);
				Gl.glVertex3f(Center.x,	Center.y, fz2);

				Gl.glVertex3f(Center.x,	Center.y, fz2);
				Gl.glVertex3f(fY1,		fX1, fz2);
				Gl.glVertex3f(fY1,		fX1, fz3);
				Gl.glVertex3f(Center.x,	Center.y, fz3);

				Gl.glVertex3f(Center.x,	Center.y, fz3);
				Gl.glVertex3f(fY1,		fX1, fz3);
				Gl.glVertex3f(fY1,		fX1, fz4);
				Gl.glVertex3f(Center.x,	Center.y, fz4);

				Gl.glVertex3f(fY1,		fX1, fz2);
				Gl.glVertex3f(fY2,		fX2, fz2);
				Gl.glVertex3f(fY2,		fX2, fz3);
				Gl.glVertex3f(fY1,		fX1, fz3);
			Gl.glEnd();
		}
		/// <summary>
		/// Builds the texture generation planes.
		/// </summary>
		/// <param name="v1"></param>
		/// <param name="v2"></param>
		/// <param name="v3"></param>
		protected unsafe void _BuildTextureGenerationPlanes(GLVector* v1, GLVector* v2, GLVector* v3)
		{
			float fHalfDepth = m_fDepth * 0.5f;
			
			// v1 is split into a lower and an upper point half a depth apart, and v3 is lowered,
			// so the planes span the full depth. All three vectors are modified in place.
			v2->x = v1->x;
			v2->y = v1->y;
			v2->z = v1->z + fHalfDepth;
			
			v1->z = v1->z - fHalfDepth;
			v3->z = v3->z - fHalfDepth;

			s_pGLLight.CurrentTexture.SetTextureGenerationPlanes(v1,v2,v3);
		}
		/// <summary>
		/// Inits a point in the begin rect.
		/// </summary>
		/// <param name="v"></param>
		/// <param name="fAngle"></param>
		protected unsafe void _InitRectPoint1(GLVector* v, float fAngle)
		{
			v->x = Center.x + (float)Math.Cos (fAngle)*m_fRadius1;
			v->y = Center.y + (float)Math.Sin (fAngle)*m_fRadius1;
			v->z = Center.z;
		}
		/// <summary>
		/// Inits a point in the middle rect.
		/// </summary>
		/// <param name="v"></param>
		/// <param name="fAngle"></param>
		protected unsafe void _InitRectPoint2(GLVector* v, float fAngle)
		{
			v->x = Center.x + (float)Math.Cos (fAngle)*m_fRadius;
			v->y = Center.y + (float)Math.Sin (fAngle)*m_fRadius;
			v->z = Center.z;
		}
		/// <summary>
		/// Determines the angle behavior for a rendering state.
		/// </summary>
		protected void _SetupAngleBehavior()
		{
			// A fixed quarter turn from 3PI/2 to 2PI.
			m_fAngleRangeBegin = 3*(float)Math.PI/2;
			m_fAngleRangeEnd   = 2*(float)Math.PI;
		}
		/// <summary>
		/// Determines the angle behavior for a rendering state.
		/// </summary>
		protected void _SetupAngleBehaviorNormalsBack()
		{
			// The opposite quarter turn, 0 to PI/2, used when the normals face back.
			m_fAngleRangeBegin   = 0;
			m_fAngleRangeEnd		= (float)Math.PI/2;
		}
#endregion
	};
}
