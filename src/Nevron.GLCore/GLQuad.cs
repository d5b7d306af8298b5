/*
 * Holds a four-vertex polygon, draws it as two triangles sharing the v2–v4 diagonal, outlines it
 * as a line loop, and draws a bevelled top from rectangle bounds. Render sends per-triangle
 * normals under flat shading, or otherwise a strip whose vertex order yields the same two
 * triangles.
 */
using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
	public class GLQuad : GLPrimitive
	{
		public GLVector v1;
		public GLVector v2;
		public GLVector v3;
		public GLVector v4;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Render()
		{
			if (m_pDevice.FlatShading)
			{
                GLVector pvEdge1, pvEdge2, pvEdge3, pvEdge4, pvNormal;
				pvNormal = new GLVector();
				pvEdge1  = new GLVector();
				pvEdge2  = new GLVector();
				pvEdge3  = new GLVector();

				pvEdge1.Subtract(ref v4, ref v2);
				pvEdge2.Subtract(ref v1, ref v2);
				pvEdge3.Subtract(ref v3, ref v2);
  
				Module1.glBegin((uint)TriangleType.List);
  	
				pvEdge4 = pvEdge1.CrossProduct(ref pvEdge2);
				pvNormal = pvEdge4;
				pvNormal.Normalize();
				pvNormal.GLNormal3fv();

				v1.GLVertexVector();
				v2.GLVertexVector();
				v4.GLVertexVector();

				// edge3 × edge1 reverses the operand order of the first face, so for a planar quad
				// both normals point to the same side.
				pvEdge4 = pvEdge3.CrossProduct(ref pvEdge1);
				pvNormal = pvEdge4;
				pvNormal.Normalize();
				pvNormal.GLNormal3fv();

				v4.GLVertexVector();
				v2.GLVertexVector();
				v3.GLVertexVector();

				Module1.glEnd();
			}
			else
			{
				// Strip order v1,v2,v4,v3 forms the triangles (v1,v2,v4) and (v2,v4,v3), the same
				// pair as the flat path.
				Module1.glBegin((uint)TriangleType.Strip);

				v1.GLVertexVector();
				v2.GLVertexVector();
				v4.GLVertexVector();
				v3.GLVertexVector();

				Module1.glEnd();

			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void RenderBorder()
		{
			// When Outline is set, the loop is drawn once inside the outline state and then drawn
			// again below in the current state.
			if (m_pDevice.Outline)
			{
				SetOutlineModeState();

				Module1.glBegin((uint)LineType.Loop);

				v1.GLVertexVector();
				v2.GLVertexVector();
				v3.GLVertexVector();
				v4.GLVertexVector();

				Module1.glEnd();

				ReleaseOutlineModeState();
			}

			Module1.glBegin((uint)LineType.Loop);

				v1.GLVertexVector();
				v2.GLVertexVector();
				v3.GLVertexVector();
				v4.GLVertexVector();

			Module1.glEnd();

		}

		/// <summary>
		/// Draws a bevel: four slanted quads from the outer rectangle at fTop to a rectangle inset
		/// 0.04 on x and z, then the inner quad. The inner height is fTop - 0.08 but never below
		/// fInnerQuadSize, e.g. fTop 0.5 with fInnerQuadSize 0.45 gives 0.45.
		/// </summary>
		[EditorBrowsableAttribute( EditorBrowsableState.Never)]
		public void DrawCenteredXYZ(float fLeft, float fRight, float fFront, float fBack, float fTop, float fInnerQuadSize)
		{
			float fInnerLeft = fLeft + 0.04F;
			float fInnerRight = fRight - 0.04F;
			float fInnerFront = fFront + 0.04F;
			float fInnerBack = fBack - 0.04F;
			float fLoweredTop = fTop - 0.08F;

			float fInnerTop;

			if(fLoweredTop < fInnerQuadSize)
				fInnerTop = fInnerQuadSize;
			else
				fInnerTop = fLoweredTop;

			// The units term shrinks as the bevel depth grows: a depth of 0.05 gives 21000 / 1.2 =
			// 17500.
			Module1.glPolygonOffset((float)0.3, (float)21000.0 / (((fTop - fInnerTop) * (float)4.0 + (float)1.0)));
	
			// This single upward normal applies to all five quads, slanted sides included.
			Module1.glNormal3f((float)0.0, (float)1.0, (float)0.0);

			Module1.glBegin( (uint)TriangleType.QuadList );

			Module1.glVertex3f( fLeft, fTop, fBack );
			Module1.glVertex3f( fRight, fTop, fBack );
			Module1.glVertex3f( fInnerRight, fInnerTop, fInnerBack );
			Module1.glVertex3f( fInnerLeft, fInnerTop, fInnerBack );

			Module1.glVertex3f( fRight, fTop, fBack );
			Module1.glVertex3f( fRight, fTop, fFront );
			Module1.glVertex3f( fInnerRight, fInnerTop, fInnerFront );
			Module1.glVertex3f( fInnerRight, fInnerTop, fInnerBack );

			Module1.glVertex3f( fRight, fTop, fFront );
			Module1.glVertex3f( fLeft, fTop, fFront );
			Module1.glVertex3f( fInnerLeft, fInnerTop, fInnerFront );
			Module1.glVertex3f( fInnerRight, fInnerTop, fInnerFront );

			Module1.glVertex3f( fLeft, fTop, fFront );
			Module1.glVertex3f( fLeft, fTop, fBack );
			Module1.glVertex3f( fInnerLeft, fInnerTop, fInnerBack );
			Module1.glVertex3f( fInnerLeft, fInnerTop, fInnerFront );

			Module1.glVertex3f( fInnerLeft, fInnerTop, fInnerBack );
			Module1.glVertex3f( fInnerRight, fInnerTop, fInnerBack );
			Module1.glVertex3f( fInnerRight, fInnerTop, fInnerFront );
			Module1.glVertex3f( fInnerLeft, fInnerTop, fInnerFront );

			Module1.glEnd();
		}
	}
}
