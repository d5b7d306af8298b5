using System;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLSmoothEdgeRect2D.
	/// </summary>
	public class GLSmoothEdgeRect2D : GLSmoothEdgeRect
	{
#region Protected
		/// <summary>
		/// Vertices
		/// </summary>
		/// <param name="vc"></param>
		/// <param name="fBeginAngle"></param>
		/// <param name="fEndAngle"></param>
		/// <param name="fIncrement"></param>
		/// <param name="fRad"></param>
		protected unsafe void _FillToVertices(GLVector* vc, float fBeginAngle, float fEndAngle, float fIncrement, float fRad)
		{
			// Draw fill
			Gl.glBegin(Gl.GL_TRIANGLE_FAN); 
			// The fan hub; every following vertex on the arc forms a triangle with it.
			Gl.glVertex3f(vc->x, vc->y, vc->z);	// Center

			// If the rect is so small that the angle is not greater than the increment, 
			// the pie piece will be rendered only with the vertices and without the 
			// triangles.
			float fX, fY;
			// If the arc is shorter than zero length no arc vertices are added, but the end vertex
			// is still emitted so the fan closes.
			if(fBeginAngle < fEndAngle)
				while (fBeginAngle < fEndAngle)
				{
					fX = (float)Math.Cos(fBeginAngle) * fRad + vc->x;
					// Y is subtracted, so positive angles go upward in screen-style coordinates
					// where y grows downward.
					fY = vc->y - (float)Math.Sin(fBeginAngle)* fRad;

					Gl.glVertex3f( fX, fY, vc->z);
					fBeginAngle += fIncrement;
				}

			fX = (float)Math.Cos(fEndAngle) * fRad + vc->x;
			fY = vc->y - (float)Math.Sin(fEndAngle)* fRad;

			Gl.glVertex3f( fX, fY, vc->z);
			Gl.glEnd();
		}
		/// <summary>
		/// Vertices
		/// </summary>
		/// <param name="vc"></param>
		/// <param name="fBeginAngle"></param>
		/// <param name="fEndAngle"></param>
		/// <param name="fIncrement"></param>
		/// <param name="fRad"></param>
		protected unsafe void _BorderToVertices(GLVector* vc, float fBeginAngle, float fEndAngle, float fIncrement, float fRad)
		{
			// Draw the circle border
			float fX, fY;
			// The do-while runs at least once when the range is not empty; the end vertex always
			// follows, so a zero-length arc still gives one point.
			if(fBeginAngle < fEndAngle)
				do
				{
					fX =(float) Math.Cos(fBeginAngle) * fRad +vc->x;
					fY = vc->y - (float)Math.Sin(fBeginAngle)*fRad;

					Gl.glVertex3f( fX, fY, vc->z);
					fBeginAngle += fIncrement;
				} while (fBeginAngle < fEndAngle);
			
			fX = (float)Math.Cos(fEndAngle) * fRad + vc->x;
			fY = vc->y - (float)Math.Sin(fEndAngle)* fRad;

			Gl.glVertex3f( fX, fY, vc->z);
		}
#endregion
	};
}
