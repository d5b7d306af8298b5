/*
 * Base class for the mouse interactivity operations. Each handler receives the event, the
 * description of the targeted event sink and a pointer to a relay-to-parent flag, and returns
 * false without touching the flag, so a subclass overrides only the events it reacts to. An
 * operation starts active and has no device. The device must be assigned before a subclass handler
 * that reaches Device.RenderSurface runs.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLInteractivityOperation is the base class of all interactivity operations.
	/// By default it does not process any of the mouse events.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLInteractivityOperation : IDisposable
	{
		public GLInteractivityOperation()
		{
			m_bActive = true;
			m_pDevice = null;
		}

		public virtual void Dispose()
		{
		}

		public bool Active
		{
			get
			{
				return m_bActive;
			}

			set
			{
				m_bActive = value;
			}
		}

		internal virtual void SetFormCallback(IFormControlCallback pFormCallback)
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseDown(MouseEventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseUp(MouseEventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseMove(MouseEventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseWheel(MouseEventArgs e, GLEventSinkDescription pEventSinkDescription, bool* pRelayToParent)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseLeave(EventArgs e, bool* pRelayToParent)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseEnter(EventArgs e, bool* pRelayToParent)
		{
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnMouseHover(EventArgs e, bool* pRelayToParent)
		{
			return false;
		}

		/// <summary>
		/// Returning false reports that relayed events of this mouse action are not handled here;
		/// the cursor-change subclass returns true for every action.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual bool HandlesRelay(MouseAction nMouseAction)
		{
			return false;
		}

		internal GLDevice Device
		{
			get
			{
				return m_pDevice;
			}

			set
			{
				m_pDevice = value;
			}
		}

		/// <summary>
		/// Serialized with the operation, unlike the device.
		/// </summary>
		protected bool						m_bActive;

		/// <summary>
		/// Not serialized, so a deserialized operation has a null device until Device is assigned
		/// again.
		/// </summary>
		[NonSerialized]
		protected GLDevice					m_pDevice;

	} // End of class GLInteractivityOperation
} // End of namespace Nevron.GLCore
