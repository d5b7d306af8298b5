/*
 * Draws a single triangle as one GL triangle and outlines it as a line loop.
 */
using System.ComponentModel;

namespace Nevron.GLCore
{
	public class GLTriangle : GLPrimitive
	{
		public GLVector v1;
		public GLVector v2;
		public GLVector v3;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void Render()
		{
			GLVector vecNormal;
			vecNormal = new GLVector();

			// Only flat shading sends a face normal here; otherwise this method sends no normal.
			if (m_pDevice.FlatShading)
			{
				vecNormal.CalculateNormal(ref v1, ref v2, ref v3);
				vecNormal.GLNormal3fv();
			}

			Module1.glBegin((uint)GLConstant.GL_TRIANGLES);
				v1.GLVertexVector();
				v2.GLVertexVector();
				v3.GLVertexVector();
			Module1.glEnd();
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public override void RenderBorder()
		{
			// With Outline set the loop is drawn twice, first between the outline state calls and
			// then again in the current state.
			if (m_pDevice.Outline)
			{
				SetOutlineModeState();

				Module1.glBegin((uint)LineType.Loop);
				v1.GLVertexVector();
				v2.GLVertexVector();
				v3.GLVertexVector();
				Module1.glEnd();

				ReleaseOutlineModeState();
			}

			Module1.glBegin((uint)LineType.Loop);
			v1.GLVertexVector();
			v2.GLVertexVector();
			v3.GLVertexVector();
			Module1.glEnd();
		}
	}
}
