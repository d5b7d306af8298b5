using System;
using System.Security.Permissions;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLEllipse.
	/// </summary>
	public class GLEllipse : GLAxisParallelPrimitive
	{
		/// <summary>
		/// The level of detail.
		/// </summary>
		internal int m_nLevelOfDetail;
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
				// Clamped to 1..512 so the angle step is never a division by zero.
				if(value <= 0)
					value = 1;
				else if(value > 512)
					value = 512;

				m_nLevelOfDetail = value;
			}
		}
#region Internal
		/// <summary>
		/// Inits the point.
		/// </summary>
		/// <param name="v"></param>
		/// <param name="fAngle"></param>
		internal unsafe void _InitPoint(GLVector* v, float fAngle)
		{
			// Dimensions are full width and height, so halving gives the radii; angle 0 lands at
			// Center.x plus half the width.
			v->x = Dimensions.x * 0.5F * (float)Math.Cos(fAngle) + Center.x;
			v->y = Dimensions.y * 0.5F * (float)Math.Sin(fAngle) + Center.y;
			v->z = Center.z;
		}
		/// <summary>
		/// Gets the level of detail angle.
		/// </summary>
		/// <returns></returns>
		internal float _GetLevelOfDetailAngle()
		{
			// A step of PI / LevelOfDetail; 4 gives a 45 degree step.
			return (float)Math.PI / (float)m_nLevelOfDetail;
		}
#endregion
	}
}
