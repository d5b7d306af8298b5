/*
 * Draws a triangle twice in one triangle list, as v1,v2,v3 and then reversed as v1,v3,v2; with
 * flat shading the face normal precedes the first copy and its inversion precedes the second.
 */
using System.ComponentModel;

namespace Nevron.GLCore
{
	public class GL2SidedTriangle : GLTriangle
	{
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void Render()
		{
			GLVector vecNormal;

			vecNormal = new GLVector();
			if (m_pDevice.FlatShading)
			{
				vecNormal.CalculateNormal(ref v1, ref v2, ref v3);
				vecNormal.GLNormal3fv();

				Module1.glBegin((uint)TriangleType.List);
					v1.GLVertexVector();
					v2.GLVertexVector();
					v3.GLVertexVector();

					//Reverse the order of the vertices
					vecNormal.Invert();
					// Invert changes vecNormal in place, so the reversed copy is sent the opposite
					// normal.
					vecNormal.GLNormal3fv();

					v1.GLVertexVector();
					v3.GLVertexVector();
					v2.GLVertexVector();

				Module1.glEnd();
			}
			else
			{
				Module1.glBegin((uint)TriangleType.List);
					v1.GLVertexVector();
					v2.GLVertexVector();
					v3.GLVertexVector();

					//Reverse the order of the vertices
					v1.GLVertexVector();
					v3.GLVertexVector();
					v2.GLVertexVector();
				Module1.glEnd();
			}
		}
	}
}
