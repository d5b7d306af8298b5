/*
 * Emits a quad's geometry twice, the second copy with its vertex order reversed. With flat shading
 * it splits the quad along the v2–v4 diagonal into (v1,v2,v4) and (v4,v2,v3), sending each face
 * normal before its triangle and the inverted normal before the reversed copy; otherwise it sends
 * v1..v4 as one quad and then v4..v1.
 */
using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
	public class GL2SidedQuad : GLQuad
	{
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void Render()
		{
			if (m_pDevice.FlatShading)
			{
                GLVector pvEdge1, pvEdge2, pvEdge3, pvEdge4, pvNormal;

				pvNormal = new GLVector();
				pvEdge1  = new GLVector();
				pvEdge2  = new GLVector();
				pvEdge3  = new GLVector();

				// All three edges start at v2, so edge1, along the shared v2–v4 diagonal, serves
				// the cross products of both faces.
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

				//Reverse the order of the vertices
				pvNormal.Invert();
				pvNormal.GLNormal3fv();

				v2.GLVertexVector();
				v1.GLVertexVector();
				v4.GLVertexVector();

				pvEdge4 = pvEdge3.CrossProduct(ref pvEdge1);
				pvNormal = pvEdge4;
				pvNormal.Normalize();
				pvNormal.GLNormal3fv();

				v4.GLVertexVector();
				v2.GLVertexVector();
				v3.GLVertexVector();

				//Reverse the order of the vertices
				pvNormal.Invert();
				pvNormal.GLNormal3fv();

				v4.GLVertexVector();
				v3.GLVertexVector();
				v2.GLVertexVector();

				Module1.glEnd();
			}
			else
			{
				Module1.glBegin((uint)TriangleType.QuadList);

					v1.GLVertexVector();
					v2.GLVertexVector();
					v3.GLVertexVector();
					v4.GLVertexVector();

					//Reverse the order of the vertices
					v4.GLVertexVector();
					v3.GLVertexVector();
					v2.GLVertexVector();
					v1.GLVertexVector();

				Module1.glEnd();

			}
		}
	}
}
