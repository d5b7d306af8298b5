using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLContextMenuInteractivityOperation is the interactivity operation responsible for context menus.
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLContextMenuInteractivityOperation : GLInteractivityOperation
	{
		/// <summary>
		/// Base version does not handle the context menu; subclasses override it to open one.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal virtual unsafe bool OnContextMenu(MouseEventArgs pMouseEventInfo, GLEventSinkDescription pEventSinkDescription, bool* bRelayToParent)
		{
			return false;
		}

	} // End of class GLContextMenuInteractivityOperation
} // End of namespace Nevron.GLCore
