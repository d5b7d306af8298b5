/*
 * Computes the corner coordinates of a box with its four vertical edges bevelled, then emits its
 * faces as OpenGL normals and vertices. InitConnectionPoints fills the ConnectionPoints buffer
 * from Center, Dimensions and the edge settings, and each Draw method reads only that buffer, so
 * it must run before any of them. The Draw methods issue only glNormal3f and glVertex3f calls,
 * four vertices per quad, so they must run between a glBegin and glEnd.
 */
using System.Windows.Forms;
using Nevron.Utility;

namespace Nevron.GLCore
{
	// Summary:
	//     Represents a specialized version of the GLEdgeBar class which is shaped like
	//     a molding.
	public class GLCutEdgeBar : GLEdgeBar
	{
		// Summary:
		//     Initializes connection points used for making of the bar geometry.
		protected unsafe void InitConnectionPoints (ConnectionPoints* points)
		{
			// The buffer is read as at least 15 floats: indices 0-3 are x positions, 4-7 are y,
			// 8-11 are z, and 12-14 are the bevel size and the top and bottom edge heights.
			float* p = (float*)points;
			float a;
			float b;
			float e;
			// The bevel is sized from the smaller of width and depth, so it cannot exceed either.
			if ((Dimensions.x < Dimensions.z))
			{
				e = (Dimensions.x);
			}
			else
			{
				e = (Dimensions.z);
			}
			p[12] = e;
			// m_fEdgePercent is a percentage: Dimensions (10, 4, 6) with 20 gives e = 6 and g =
			// 1.2.
			float g = this.m_fEdgePercent * e * 0.01f;
			p[12] = g;
			if (m_bHasTopEdge)
			{
				b = g;
			}
			else
			{
				b = 0.0f;
			}
			p[13] = b;
			if (m_bHasBottomEdge)
			{
				a = p[12];
			}
			else
			{
				a = 0.0f;
			}
			p[14] = a;
			// If the two edge heights together exceed the height, each nonzero one becomes half
			// the height: with y = 2 and g = 1.2, both become 1.
			if (((a + b) > Dimensions.y))
			{
				if ((b > 0.0f))
				{
					p[13] = (Dimensions.y * 0.5f);
				}
				if ((a > 0.0f))
				{
					p[14] = (Dimensions.y * 0.5f);
				}
			}
			// Each axis runs outer min, inner min, inner max, outer max: with Center.x = 0 and
			// width 10, p[0..3] = -5, -3.8, 3.8, 5.
			p[0] = (Center.x - (Dimensions.x * 0.5f));
			p[3] = ((Dimensions.x * 0.5f) + Center.x);
			p[1] = (p[12] + p[0]);
			p[2] = (p[3] - p[12]);
			// The side faces span y only between p[5] and p[6], above the bottom edge and below
			// the top edge.
			p[4] = (Center.y - (Dimensions.y * 0.5f));
			p[7] = ((Dimensions.y * 0.5f) + Center.y);
			p[5] = (p[4] + p[14]);
			p[6] = (p[7] - p[13]);
			// On z the order is reversed, so p[8] is the front (+z) plane and p[11] the back.
			p[8] = ((Dimensions.z * 0.5f) + Center.z);
			p[11] = (Center.z - (Dimensions.z * 0.5f));
			p[9] = (p[8] - p[12]);
			p[10] = (p[11] + p[12]);
		}

		protected unsafe void DrawTopFace(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f(0.0f, 1.0f, 0.0f);
			GLNative.glVertex3f(p[1], p[7], p[9]);
			GLNative.glVertex3f(p[2], p[7], p[9]);
			GLNative.glVertex3f(p[2], p[7], p[10]);
			GLNative.glVertex3f(p[1], p[7], p[10]);
		}

		protected unsafe void DrawBottomFace(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f(0.0f, (-1.0f), 0.0f);
			GLNative.glVertex3f(p[2], p[4], p[9]);
			GLNative.glVertex3f(p[1], p[4], p[9]);
			GLNative.glVertex3f(p[1], p[4], p[10]);
			GLNative.glVertex3f(p[2], p[4], p[10]);
		}

		protected unsafe void DrawFrontFace(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f(0.0f, 0.0f, 1.0f);
			GLNative.glVertex3f(p[1], p[5], p[8]);
			GLNative.glVertex3f(p[2], p[5], p[8]);
			GLNative.glVertex3f(p[2], p[6], p[8]);
			GLNative.glVertex3f(p[1], p[6], p[8]);
		}

		protected unsafe void DrawLeftFace(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f((-1.0f), 0.0f, 0.0f);
			GLNative.glVertex3f(p[0], p[5], p[10]);
			GLNative.glVertex3f(p[0], p[5], p[9]);
			GLNative.glVertex3f(p[0], p[6], p[9]);
			GLNative.glVertex3f(p[0], p[6], p[10]);
		}

		protected unsafe void DrawBackFace(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f(0.0f, 0.0f, (-1.0f));
			GLNative.glVertex3f(p[2], p[5], p[11]);
			GLNative.glVertex3f(p[1], p[5], p[11]);
			GLNative.glVertex3f(p[1], p[6], p[11]);
			GLNative.glVertex3f(p[2], p[6], p[11]);
		}

		protected unsafe void DrawRightFace(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f(1.0f, 0.0f, 0.0f);
			GLNative.glVertex3f(p[3], p[5], p[9]);
			GLNative.glVertex3f(p[3], p[5], p[10]);
			GLNative.glVertex3f(p[3], p[6], p[10]);
			GLNative.glVertex3f(p[3], p[6], p[9]);
		}

		/// <summary>
		/// Each cut face joins a front face edge (inset by g in x) to a side face edge (inset by g
		/// in z), giving a 45 degree chamfer that matches the equal x and z parts of the normal.
		/// </summary>
		protected unsafe void DrawFrontCutFaces(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f((-GLNative.dn), 0.0f, GLNative.dn);
			GLNative.glVertex3f(p[0], p[5], p[9]);
			GLNative.glVertex3f(p[1], p[5], p[8]);
			GLNative.glVertex3f(p[1], p[6], p[8]);
			GLNative.glVertex3f(p[0], p[6], p[9]);
			GLNative.glNormal3f(GLNative.dn, 0.0f, GLNative.dn);
			GLNative.glVertex3f(p[2], p[5], p[8]);
			GLNative.glVertex3f(p[3], p[5], p[9]);
			GLNative.glVertex3f(p[3], p[6], p[9]);
			GLNative.glVertex3f(p[2], p[6], p[8]);
		}

		/// <summary>
		/// The back corners mirror the front ones, with the normal's z part negated.
		/// </summary>
		protected unsafe void DrawBackCutFaces(ConnectionPoints* points)
		{
			float* p = (float*)points;
			GLNative.glNormal3f(GLNative.dn, 0.0f, (-GLNative.dn));
			GLNative.glVertex3f(p[3], p[5], p[10]);
			GLNative.glVertex3f(p[2], p[5], p[11]);
			GLNative.glVertex3f(p[2], p[6], p[11]);
			GLNative.glVertex3f(p[3], p[6], p[10]);
			float a = -GLNative.dn;
			GLNative.glNormal3f(a, 0.0f, a);
			GLNative.glVertex3f(p[1], p[5], p[11]);
			GLNative.glVertex3f(p[0], p[5], p[10]);
			GLNative.glVertex3f(p[0], p[6], p[10]);
			GLNative.glVertex3f(p[1], p[6], p[11]);
		}
	}
}
