using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// Summary description for GLSharedObjectCollection.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLSharedObjectCollection : System.Collections.ArrayList, IDisposable
	{
#region Protected
		/// <summary>
		/// The owner device.
		/// </summary>
		protected GLDevice	m_pOwnerDevice;
#endregion

#region Public
		/// <summary>
		/// Disposes unreferenced objects.
		/// </summary>
		virtual public void DisposeUnreferencedObjects()
		{
			// After a removal i is stepped back so the item that shifted into slot i is not
			// skipped.
			for(int i=0;i < Count;i++)
			{
				GLSharedObject pSharedObject = (this[i] as GLSharedObject);
				// Each item is assumed to be a GLSharedObject; any other item type makes the
				// as-cast null and this line throws.
				if(pSharedObject.ReferenceCount ==0)
				{
					// GL resources are freed before Dispose, then the item is removed from the
					// list.
					pSharedObject.ClearGLResources();
					pSharedObject.Dispose();
					RemoveAt(i);
					i--;
				}
			}
		}
#endregion

#region Overide
		/// <summary>
		/// Disposes the object
		/// </summary>
		virtual public void Dispose()
		{
			GC.SuppressFinalize(this);
			Clear();
		}
		/// <summary>
		/// Clears the collection.
		/// </summary>
		override public void Clear()
		{
			// Every item is disposed before the list is emptied, whether or not it is still
			// referenced.
			for(int i=0;i < Count;i++)
				(this[i] as GLSharedObject).Dispose();
			base.Clear();
		}
		/// <summary>
		/// Performs ClearGLResources() for all items.
		/// </summary>
		public void ClearGLResources()
		{
			for(int i=0;i < Count;i++)
				(this[i] as GLSharedObject).ClearGLResources();
		}
		/// <summary>
		/// Performs CreateGLResources() for all items.
		/// </summary>
		public void CreateGLResources()
		{
			for(int i=0;i < Count;i++)
				(this[i] as GLSharedObject).CreateGLResources();
		}
#endregion
	};
}
