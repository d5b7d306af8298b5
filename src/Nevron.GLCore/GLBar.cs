/*
 * Computes the eight corners of an axis-aligned box from Center and Dimensions: the first four at
 * Center.z plus half the depth, the last four at Center.z minus half, each group of four listed in
 * its own corner order.
 */
namespace Nevron.GLCore
{
	public class GLBar : GLAxisParallelPrimitive
	{
		/// <summary>
		/// v must hold at least eight elements; x and y start as unit corners in [-0.5, 0.5] and
		/// are then scaled and shifted, e.g. Dimensions.x 2 with Center.x 1 turns -0.5 into 0.
		/// </summary>
		protected unsafe void GetCapFloatInfoArray(FloatVector3D *v)
		{
			// front quad
			*( float *)&v[0].x = -0.5F;
			*( float *)&v[0].y = -0.5F;
			*( float *)&v[1].x = -0.5F;
			*( float *)&v[1].y = 0.5F;
			*( float *)&v[2].x = 0.5F;
			*( float *)&v[2].y = -0.5F;
			*( float *)&v[3].x = 0.5F;
			*( float *)&v[3].y = 0.5F;

			// back quad
			*( float *)&v[4].x = 0.5F;
			*( float *)&v[4].y = -0.5F;
			*( float *)&v[5].x = 0.5F;
			*( float *)&v[5].y = 0.5F;
			*( float *)&v[6].x = -0.5F;
			*( float *)&v[6].y = -0.5F;
			*( float *)&v[7].x = -0.5F;
			*( float *)&v[7].y = 0.5F;

			float fZ = Dimensions.z * 0.5F + Center.z;
			FloatVector3D *pFront = v;
				
			for(int i = 0; i < 4; i++)
			{
			*( float *)&pFront->x = Dimensions.x * *( float *)&pFront->x + Center.x;
			*( float *)&pFront->y = Dimensions.y * *( float *)&pFront->y + Center.y;
			*( float *)&pFront->z = fZ;
				
				++pFront;
			}

			fZ = Center.z - Dimensions.z * 0.5F;

			FloatVector3D *pBack = v + 4;
			for(int i = 0; i < 4; i++)
			{
			*( float *)&pBack->x = Dimensions.x * *( float *)&pBack->x + Center.x;
			*( float *)&pBack->y = Dimensions.y * *( float *)&pBack->y + Center.y;
			*( float *)&pBack->z = fZ;
				
				++pBack;
			}
		}
	}
}
