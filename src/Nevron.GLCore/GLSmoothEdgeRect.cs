using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLSmoothEdgeRect.
	/// </summary>
	public class GLSmoothEdgeRect : GLCutEdgeRect
	{
#region Fields
		/// <summary>
		/// The level of detail for the edges.
		/// </summary>
		protected int				m_nLevelOfDetail;
#endregion
			
#region Public override
		/// <summary>
		/// Performs no rendering.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Render()
		{
		}
		/// <summary>
		/// Performs no border rendering.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RenderBorder()
		{
		}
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
				// Clamped to 1..64, which keeps the rounded corner step at least PI/64 and never
				// divides by zero.
				if(value <= 0)
					value = 1;
				else if(value > 64)
					value = 64;

				m_nLevelOfDetail = value;
			}
		}
#endregion

#region Private
		/// <summary>
		/// Gets the angle increment.
		/// </summary>
		/// <returns></returns>
		protected float _GetLevelOfDetailAngle()
		{
			// With 8 the corner arc advances by PI/8 per vertex.
			return (float)Math.PI /(float)m_nLevelOfDetail;
		}
#endregion
	}
}
