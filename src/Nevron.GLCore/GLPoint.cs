using System.ComponentModel;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLPoint.
	/// </summary>
	public class GLPoint : GLPrimitive
	{
#region Fields
		/// <summary>
		/// The coordinates of the point.
		/// </summary>
		public GLVector v;
		/// <summary>
		/// The point size.
		/// </summary>
		protected float m_fPointSize;
#endregion

#region Override
		/// <summary>
		/// Renders the point using the device properties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void RenderBorder()
		{
			// The point size is set before both passes, so the selection pass and the normal pass
			// draw at the same size.
			Gl.glPointSize(m_fPointSize);
			if(s_pGLLight.m_bSelectState)
			{
				_SelectionColorSetup();
				Gl.glBegin(Gl.GL_POINTS);
					v._Vertex();
				Gl.glEnd();
				_SelectionColorReset();
			}
			Gl.glBegin(Gl.GL_POINTS);
				v._Vertex();
			Gl.glEnd();
		}
#endregion

#region Public
		/// <summary>
		/// Gets or sets the point size.
		/// </summary>
		public float PointSize
		{
			get
			{
				return m_fPointSize;
			}
			set
			{
				m_fPointSize = value;
			}
		}
#endregion
	}
}
