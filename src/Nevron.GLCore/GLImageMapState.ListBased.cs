using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Nevron.GLCore
{
	/// <summary>
	/// GLImageMapState holds the bitmap and the object lists used when building an image map.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GLImageMapState : IDisposable
	{
		public GLImageMapState()
		{
			m_pBitmap = null;
			m_pObjectMap = new SortedList();
			m_pObjects = new ArrayList();
			m_pKeyMap = new SortedList();
		}

		/// <summary>
		/// Releases the bitmap and clears the lists.
		/// </summary>
		public virtual void Dispose()
		{
			GC.SuppressFinalize(this);
			ClearState();
		}

		public void Init(Size szDimensions)
		{
			m_pBitmap = new Bitmap(szDimensions.Width, szDimensions.Height, PixelFormat.Format24bppRgb);
		}

		/// <summary>
		/// Clears the lists and counter but keeps the bitmap, so a new pass can reuse it.
		/// </summary>
		public void Reset()
		{
			m_pObjectMap.Clear();
			m_pObjects.Clear();
			m_pKeyMap.Clear();
			m_nObjectCounter = 0;
		}

		public void ClearState()
		{
			if(m_pBitmap != null)
			{
				m_pBitmap.Dispose();
				m_pBitmap = null;
			}

			Reset();
		}

		public int Count
		{
			get
			{
				return m_pObjects.Count;
			}
		}

		public int ObjectCounter
		{
			get
			{
				return m_nObjectCounter;
			}
		}

		public Bitmap GetBitmap()
		{
			return m_pBitmap;
		}

		internal void IncrementObjectCounter()
		{
			m_nObjectCounter = m_nObjectCounter + 1;
		}

		// Combines the unique number and the ID into a single key
		protected long MakeKey(int nUniqueNumber, int nID)
		{
			// The unique number goes in the high 32 bits and the ID in the low ones, e.g. (1, 5)
			// gives 4294967301; a negative ID borrows from the high part.
			return nUniqueNumber * 4294967296L + nID;
		}

		// Splits a key into the unique number and the ID
		protected unsafe void SplitKey(long nKey, int* pnUniqueNumber, int* pnID)
		{
			*pnUniqueNumber = (int)(nKey >> 32);
			*pnID = (int)nKey;
		}

		protected SortedList				m_pObjectMap;
		protected ArrayList					m_pObjects;
		protected SortedList				m_pKeyMap;
		protected int						m_nObjectCounter;
		protected Bitmap					m_pBitmap;

	} // End of class GLImageMapState
} // End of namespace Nevron.GLCore
