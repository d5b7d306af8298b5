using System;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLLineStrip.
	/// </summary>
	public class GLLineStrip : GLPrimitive, IDisposable
	{
		/// <summary>
		/// The array of points.
		/// </summary>
		protected unsafe GLVector* m_pVertices;
		/// <summary>
		/// # of points filled in the array
		/// </summary>
		protected int m_nPointCount;
		/// <summary>
		/// # of vertexes
		/// </summary>
		protected int m_nVertexCount;

#region Override
		/// <summary>
		/// Disposes the line strip.
		/// </summary>
		virtual public void Dispose()
		{
			GC.SuppressFinalize(this);
			_Deallocate();
		}
		/// <summary>
		/// Renders the line strip using the device properties.
		/// </summary>
		public override unsafe void RenderBorder()
		{
			// SECTION 1 RESERVED FOR SELECT STUFF
			if(s_pGLLight.m_bSelectState)
			{
				_SelectionColorSetup();
				Gl.glVertexPointer(3,Gl.GL_FLOAT,0,(void*)m_pVertices);
				// m_nPointCount vertices make m_nPointCount - 1 connected segments; fewer than two
				// draw nothing.
				Gl.glDrawArrays(Gl.GL_LINE_STRIP,0,m_nPointCount);
				_SelectionColorReset();
			}

			Gl.glVertexPointer(3,Gl.GL_FLOAT,0,(void*)m_pVertices);
			Gl.glDrawArrays(Gl.GL_LINE_STRIP,0,m_nPointCount);

			// The strip is emptied after every draw, so each point set is drawn once.
			m_nPointCount=0;
		}
#endregion
#region Protected
		/// <summary>
		/// Deallocates the array.
		/// </summary>
		protected unsafe void _Deallocate()
		{
			// Reset to null after freeing so a second Dispose does nothing.
			if(m_pVertices!=(GLVector*)0)
			{
				GLMemoryMgr.DeAllocEx((void*)m_pVertices);
				m_pVertices = (GLVector*)0;
			}
		}
#endregion
	}
}
