using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Nevron.GLCore.Win32Enumerations;

namespace Nevron.GLCore
{
	/// <summary>
	/// Class GLImageMapState holds the selection map rendered for a device and resolves
	/// the objects displayed at given points.
	/// </summary>
	public unsafe class GLImageMapState : IDisposable
	{
		public GLImageMapState()
		{
			this.m_pImageMapBits = (void *)0;
			this.m_pLastImageObject = null;
			this.m_lObjectCounter = 0;
			this.m_pLastImageObject = null;
			this.m_lLastImageObjectID = 0;
		}
		public virtual void Dispose() 
		{
			if ((this.m_pObjectEventSinks != null))
			{ 
				this.m_pObjectEventSinks = null;
			}
			if ((this.m_pImageMap != null))
			{
				this.m_pImageMap.Dispose();
				this.m_pImageMap = null;
			}
		}
		/// <summary>
		/// Method Init initializes the object map attached to this state. The object map will be initialized
		/// with a bitmap with the specified dimensions.
		/// </summary>
		/// <param name="pSurfaceDimemsions">Dimensions of the object map</param>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool Init(Size pSurfaceDimemsions)
		{
            // Create an event sink object map
			this.m_pObjectEventSinks = new GLObjectMap(new Size((int)(pSurfaceDimemsions).Width, (int)(pSurfaceDimemsions).Height));

			// Create an image
			this.m_pImageMap = new Bitmap((int)(pSurfaceDimemsions).Width,(int)(pSurfaceDimemsions).Height);
		
			return (true);
		}
		/// <summary>
		/// Method GetBitmap gets a pointer to the bitmap in which the object maps are processed.
		/// </summary>
		/// <returns></returns>
		public Bitmap GetBitmap()
		{
			return (this.m_pImageMap);
		}
        
		/// <summary>
		/// Method Reset resets the object map states without removing the bitmap.
		/// </summary>
		public void Reset()
		{
			if (this.m_pObjectEventSinks != null)
				this.m_pObjectEventSinks.Reset();
		}
		/// <summary>
		/// Method AddObject adds an object to the object map state. If there is registered an event
		/// sink that can process events from this object the ID of the object is returned. Otherwise
		/// 0 is returned
		/// </summary>
		/// <param name="pObjectEventSink"></param>
		/// <param name="nID"></param>
		/// <returns></returns>
		public uint AddObject(IObjectEventSink pObjectEventSink,int  nID)
		{
			// Check if surfaces counters are in sync
			if (this.m_lObjectCounter != this.m_lObjectCount)
			{
				// Both counters must match when entering; a mismatch shows a message box and
				// returns 0, meaning no object.
				NativeMethods.MessageBox (0,"GLImageMapState::AddObject Index synchronisation error in map states.",null,0);
				return 0;
			}

			this.m_lObjectCounter++;
			// A null sink still advances the counter but returns 0, so its pixels map to no
			// object.
			if (pObjectEventSink == null)
			{
				this.m_lObjectCount = this.m_lObjectCounter;
				return (0);
			}

			// Save the object information
			uint nEventMapID;
			nEventMapID = m_pObjectEventSinks.AddOrGetObject(pObjectEventSink, nID);

			this.m_lObjectCount = this.m_lObjectCounter;

			return (nEventMapID);
		}

		/// <summary>
		/// Method GetEventSinkForPoint finds an event sink that attached to GL object is found at specific point.If
		/// this object has valid event sink, the specific event sink is found and initialized with the passed information . If there is no
		/// object at the defined point the the method will return false (meaning no event sink found) otherwise if there is an event
		/// sink found the method will return true.
		/// </summary>
		/// <param name="nX"></param>
		/// <param name="nY"></param>
		/// <param name="pEventSinkDescription"></param>
		/// <returns></returns>
		[return:MarshalAs(UnmanagedType.U1)]
		public bool GetEventSinkForPoint(int nX, int nY , GLEventSinkDescription pEventSinkDescription)
		{
			//Locks the bits that are rendered previously in the bitmap and stores
			//all ids for each pixel to create the maping.
			if (this.m_pImageMapBits == null)
			{
				GraphicsUnit unit = GraphicsUnit.Pixel;

				RectangleF rect = m_pImageMap.GetBounds(ref unit);
				
				// The bitmap is read as 24-bit RGB, in memory order B, G, R for each pixel.
				this.m_pLockedBits = this.m_pImageMap.LockBits(new Rectangle(0,0,(int)rect.Width,(int)rect.Height),ImageLockMode.ReadOnly,PixelFormat.Format24bppRgb);
				
				IntPtr ppBits = this.m_pLockedBits.Scan0;
				
				this.m_pImageMapBits = ppBits.ToPointer();
				
				// Rows are padded to 4 bytes; for example a width of 101 gives 303 bytes, padded
				// to 304.
				int lLineWidthN = ((int)rect.Width * 3 + 3) / 4 * 4;
			       
				// No bounds check is made: nX and nY must lie inside the bitmap.
				int _lIndex = (int)(nY*lLineWidthN+nX*3);
				
				byte * _pBits;
				
				_pBits = (byte *) this.m_pImageMapBits;

				// Rebuilds the ID from the pixel colour, with red as the low byte and blue as the
				// high byte. This is the inverse of the encoding in SetEventSink.
				uint nEventMapIDN = _pBits[_lIndex + 2] * (uint)65536 + _pBits[_lIndex + 1] * (uint)256 + _pBits[_lIndex + 0];
			
				this.m_lLastImageObjectID = nEventMapIDN;

				// The result is cached, and m_pImageMapBits is reset to null straight afterwards,
				// so every call decodes the given point again.
				this.m_pLastImageObject = this.m_pObjectEventSinks.GetObject(nEventMapIDN);

				this.m_pImageMap.UnlockBits(this.m_pLockedBits);
				this.m_pImageMapBits = null;
				this.m_pLockedBits = null;
			}
			
			pEventSinkDescription.m_lMapID = m_lLastImageObjectID;

			if (this.m_pLastImageObject==null)
			{
				pEventSinkDescription.m_pObjectEventSink = null;
				pEventSinkDescription.m_lObjectID  = 0;
				return (false);
			}

			// ID 0 means background or no object, even when a sink was matched.
			if (this.m_lLastImageObjectID==0) return (false);
            
            // Initializes the event sink description with the selected event sink information.
			pEventSinkDescription.m_pObjectEventSink = this.m_pLastImageObject;
			pEventSinkDescription.m_lObjectID = this.m_lLastImageObjectID;
		
			return (true);
		}

		/// <summary>
		/// Property ObjectCounter gets the actual number of stored objects from all rendered scene
		/// with the mask render mode.
		/// </summary>
		public int ObjectCounter
		{
			get
			{
				return(this.m_lObjectCounter);
			}
		}

		/// <summary>
		/// Method IncrObjectCounter increments the render objects number with one.
		/// </summary>
		public void IncrObjectCounter()
		{
			m_lObjectCounter++;
		}

		/// <summary>
		/// Method ClearLastImageObject clears the last stored object.
		/// </summary>
		unsafe public void ClearLastImageObject()
		{
			this.m_pLastImageObject = null;
		}
		IObjectEventSink m_pLastImageObject;

		uint m_lLastImageObjectID;
				
		Bitmap m_pImageMap;
 
		BitmapData m_pLockedBits;
		void * m_pImageMapBits;
		GLObjectMap m_pObjectEventSinks;

		int m_lObjectCounter;
		int m_lObjectCount;
	}
}
