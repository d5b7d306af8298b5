using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLCursorChangeInteractivityOperation is a thin implementation of the GLInteractivityOperation class, that provides its own OnMouseLeave and OnMouseEnter methods and overrides OnMouseMove
	/// in order to provide cursor change feature to all primitives. When the mouse enters, leaves a primitive or moves over one of the primitives the cursor is changed.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLCursorChangeInteractivityOperation : GLInteractivityOperation
	{
	
		/// <summary>
		/// The enter and leave handlers take an extra parameter, so they are new methods that do
		/// not override the base ones.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseLeave(EventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			// We need to release mouse capture
			if(m_bEntered)
			{
				// Mouse capture is taken on enter, so release it only if entered, keeping capture
				// and release paired.
				Device.RenderSurface.ReleaseMouseCapture();

				m_bEntered = false;
			}
			
			return false;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseEnter(EventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			if(!m_bEntered)
			{
				// Capturing keeps mouse events coming to the surface.
				Device.RenderSurface.CaptureMouse();

				m_bEntered = true;
			}

			return false;
		}

		/// <summary>
		/// The primitive's sink chooses the cursor for the element ID that was hit.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override unsafe bool OnMouseMove(MouseEventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			// Change the cursor to one corresponding to the current primitive
			if(pEventSinkDescription != null)
			{
				// Let the control change the cursor according to its own logic
				Device.RenderSurface.SetCursor(pEventSinkDescription.ObjectEventSink.l1I1II1I(pEventSinkDescription.ID));
			}
			
			return false;
		}
	
		/// <summary>
		/// Returning true means the leave and enter handlers are not called when a relay is
		/// requested.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal override bool HandlesRelay(MouseAction nMouseAction)
		{
			// We always handle all procesed events
			// Thus OnMouseLeave... are not called
			// when a relay is requested.
			return true;
		}

		[NonSerialized]
		protected bool						m_bEntered;
	
	} // End of class GLCursorChangeInteractivityOperation
} // End of namespace Nevron.GLCore
