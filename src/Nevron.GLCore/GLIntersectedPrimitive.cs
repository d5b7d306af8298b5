/*
 * Computes cut data for a shape inside a box whose x and z size changes linearly over its height,
 * taken between two y coordinates. The pair is ordered, clamped to the y extent, and written out
 * with the half-sizes at each end.
 */
namespace Nevron.GLCore
{
	public class GLIntersectedPrimitive : GLAxisParallelPrimitive
	{
		public float m_fIntersectCoord1;
		public float m_fIntersectCoord2;
		public bool m_bInverted;

		/// <summary>
		/// Writes six floats at ri: lower and upper cut y at byte offsets 0 and 4, x and z
		/// half-sizes at the upper cut at 8 and 12, and at the lower cut at 16 and 20.
		/// </summary>
		protected unsafe void GetCapFloatInfoArray(GLIntersectedPrimitiveInfo* ri)
		{
			float fTop = Center.y + 0.5F * Dimensions.y;

			float fBottom = Center.y - 0.5F * Dimensions.y;

			float fMinIntersect;
			float fMaxIntersect;

			if (m_fIntersectCoord1 < m_fIntersectCoord2)
				fMinIntersect = m_fIntersectCoord1;
			else
				fMinIntersect = m_fIntersectCoord2;

			if (m_fIntersectCoord1 > m_fIntersectCoord2)
				fMaxIntersect = m_fIntersectCoord1;
			else
				fMaxIntersect = m_fIntersectCoord2;

			// After this clamp and the one below, fLower never exceeds fUpper, even when both
			// coordinates lie outside the extent.
			if(fMinIntersect > fTop)
				fMinIntersect = fTop;

			if(fMaxIntersect < fBottom)
				fMaxIntersect = fBottom;
		
			float fLower;

			if(fMinIntersect > fBottom)
				fLower = fMinIntersect;
			else
				fLower = fBottom;

			*(float*)ri = fLower;

			float fUpper;
			if (fMaxIntersect < fTop)
				fUpper = fMaxIntersect;
			else
				fUpper = fTop;

			*( float *)((byte *)ri + 4) = fUpper;
			// Zero height would divide by zero in the ratios, so the full half-sizes go to the
			// upper pair when inverted and to the lower pair otherwise.
			if(Dimensions.y == (float)0.0)
			{
				if(m_bInverted)
				{
			*( float *)((byte *)ri + 8) = 0.5F * Dimensions.x;
			*( float *)((byte *)ri + 12) = 0.5F * Dimensions.z;
					*( float *)((byte *)ri + 16) = (float)0.0;
					*( float *)((byte *)ri + 20) = (float)0.0;
				}
				else
				{
					*( float *)((byte *)ri + 8) = (float)0.0;
					*( float *)((byte *)ri + 12) = (float)0.0;
			*( float *)((byte *)ri + 16) = 0.5F * Dimensions.x;
			*( float *)((byte *)ri + 20) = 0.5F * Dimensions.z;
				}
			}
			else
			{
				// Non-inverted sizes grow from zero at the top, inverted ones from zero at the
				// bottom. Example: Center.y 0, Dimensions.y 4 (bottom -2, top 2) and Dimensions.x
				// 4 give ratio 0.5; coordinates 3 and -1 become upper 2 and lower -1, so the
				// non-inverted x half-sizes are 0 and 1.5.
				float fXRatio = Dimensions.x / (Dimensions.y + Dimensions.y);
				float fZRatio = Dimensions.z / (Dimensions.y + Dimensions.y);
				if(m_bInverted)
				{
					float fUpperDistance = fUpper - fBottom;
					*( float *)((byte *)ri + 8) = fUpperDistance * fXRatio;
					*( float *)((byte *)ri + 12) = fUpperDistance * fZRatio;

					float fLowerDistance = fLower - fBottom;
					*( float *)((byte *)ri + 16) = fLowerDistance * fXRatio;
					*( float *)((byte *)ri + 20) = fLowerDistance * fZRatio;
				}
				else
				{
					float fUpperDistance = fTop - fUpper;
					*( float *)((byte *)ri + 8) = fUpperDistance * fXRatio;
					*( float *)((byte *)ri + 12) = fUpperDistance * fZRatio;

					float fLowerDistance = fTop - fLower;
					*( float *)((byte *)ri + 16) = fLowerDistance * fXRatio;
					*( float *)((byte *)ri + 20) = fLowerDistance * fZRatio;
				}
			}
		}
	}
}
