using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLEventSinkDescription holds the object event sink and the ID of the element that receives an event.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLEventSinkDescription
	{
		/// <summary>
		/// ID 0 with no sink means no element is targeted.
		/// </summary>
		public GLEventSinkDescription()
		{
			ID = 0;
			ObjectEventSink = null;
		}

		public int							ID;
		public IObjectEventSink				ObjectEventSink;

	} // End of class GLEventSinkDescription
} // End of namespace Nevron.GLCore
