using System;
using System.ComponentModel;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLLineArray.
	/// </summary>
	public class GLLineArray : GLPrimitive, IDisposable
	{
		/// <summary>
		/// The arrays.
		/// </summary>
		protected unsafe GLVector* m_pVertices;
		/// <summary>
		/// # of vertexes
		/// </summary>
		protected int m_nVertexCount;
		/// <summary>
		/// # of vertexes at which the list is flushed 
		/// </summary>
		protected int m_nFlushCount;

#region Override
		/// <summary>
		/// Disposes the line array.
		/// </summary>
		virtual public void Dispose()
		{
			GC.SuppressFinalize(this);
			_Deallocate();
		}
		/// <summary>
		/// Renders the line array using the device properties.
		/// </summary>
		public override unsafe void RenderBorder()
		{
			// Each counted line holds two vertices, so 5 lines draw 10 vertices.
			int nLength = m_nVertexCount<<1;
			// SECTION 1 RESERVED FOR SELECT STUFF
			if(s_pGLLight.m_bSelectState)
			{
				// In selection state the lines are first drawn in the selection color, then drawn
				// again normally below.
				_SelectionColorSetup();
				Gl.glVertexPointer(3,Gl.GL_FLOAT,0,(void*)m_pVertices);
				Gl.glDrawArrays(Gl.GL_LINES,0,nLength);
				_SelectionColorReset();
			}
			Gl.glVertexPointer(3,Gl.GL_FLOAT,0,(void*)m_pVertices);
			Gl.glDrawArrays(Gl.GL_LINES,0,nLength);

			// Resetting the count empties the buffer after drawing, so RenderBorder doubles as the
			// flush.
			m_nVertexCount=0;
		}
		/// <summary>
		/// Appends line vertex.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public unsafe void _AppendLine(float x1, float y1, float z1, float x2, float y2, float z2)
		{
			// A full buffer is drawn and emptied before the new line is written, so the count
			// never exceeds m_nFlushCount lines.
			if(m_nVertexCount == m_nFlushCount)
				RenderBorder();

			// Line n starts at vertex 2n; the second vertex sits one GLVector, three floats, after
			// it.
			GLVector* v = (m_pVertices + m_nVertexCount*2);
			v->x = x1;
			v->y = y1;
			v->z = z1;
			v = (GLVector*)((byte*)v + sizeof(float)*3);
			v->x = x2;
			v->y = y2;
			v->z = z2;
			
			++m_nVertexCount;
		}
		/// <summary>
		/// Appends line vertex.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public unsafe void _AppendLine(ref GLVector v1, ref GLVector v2)
		{
			if(m_nVertexCount == m_nFlushCount)
				RenderBorder();
			
			GLVector* v = (m_pVertices + m_nVertexCount*2);
			v->x = v1.x;
			v->y = v1.y;
			v->z = v1.z;
			v = (GLVector*)((byte*)v + sizeof(float)*3);
			v->x = v2.x;
			v->y = v2.y;
			v->z = v2.z;
			
			++m_nVertexCount;
		}
#endregion
#region Protected
		/// <summary>
		/// Deallocates the arrays.
		/// </summary>
		protected unsafe void _Deallocate()
		{
			// Null-checked and reset, so disposing twice frees the memory only once.
			if(m_pVertices!=(GLVector*)0)
			{
				GLMemoryMgr.DeAllocEx((void*)m_pVertices);
				m_pVertices = (GLVector*)0;
			}
		}
#endregion
	}
}
