using System.Drawing;

namespace Nevron.GLCore
{
	/// <summary>
	/// Class GLObjectMap stores the selection information for a previously rendered scene. Internally
	/// the map is build using a 32 bit computer word that represents different indexes for each individual
	/// objects. The higher 16 bits are used to store the place in the container that stores the information about
	/// the object and the lower 16 bits are used to store a second ID provided by the developer, this second ID
	/// can be used for developers purpose allowing selection of sub objects in the OpenGl surface.
	/// </summary>
	public class GLObjectMap
	{
 
		#region GLMapNode
		public class GLMapNode
		{

			public GLMapNode()
			{
				m_pObjectEventSink = null;
				m_pNextNode  = null;
				m_nID   = 0;
			}
			public IObjectEventSink m_pObjectEventSink;
			public GLMapNode  m_pNextNode;
			public uint   m_nID;
		}
		#endregion

		#region Constructors
		public GLObjectMap()
		{
		   	this.m_pHeadNode = null;
			this.m_nNextID = 1;
			this.m_sSize = new Size(0,0);

		}

		public GLObjectMap(Size pSize)
		{
			this.m_pHeadNode = null;
			this.m_nNextID = 1;
			this.m_sSize = pSize;
		}
		#endregion
	 
		#region Methods

		public uint AddOrGetObject(IObjectEventSink pObject, int nObjectID)
		{

            // Search the list for an existing object with a equal id
			int nIndex = 1;

			GLMapNode pNode;
			GLMapNode pLastNode = this.m_pHeadNode;

			// Find the last node and search for an object with a same id
			for (pNode = this.m_pHeadNode; pNode != null; pNode = pNode.m_pNextNode)
			{			
				// Sinks are matched by GetEventSinkID rather than by reference, so two objects
				// with the same sink ID share one node.
				if (pNode != null && pNode.m_pObjectEventSink != null)
				{
					// If found, check if the ID is equal
					if (pObject.GetEventSinkID() == pNode.m_pObjectEventSink.GetEventSinkID())
						return ( pNode.m_nID + (uint)nObjectID);
				}
				pLastNode = pNode;
				nIndex++;
			}

			// Create a new node and ID and add the object
		
			pNode = new GLMapNode();
			// Each new sink gets its own ID in the upper 16 bits: the first is 0x10000, the second
			// 0x20000. Only bits up to 23 survive the colour encoding, so only sinks 1 to 255 can
			// be recovered from a pixel.
			uint nID =  (uint)(this.m_nNextID * 65536);


			pNode.m_nID = nID;
			this.m_nNextID++;

			// Add the new node to the end of the list
			if (pLastNode != null)
				pLastNode.m_pNextNode = pNode;
			else
				this.m_pHeadNode = pNode;

			// Initialize the node
			pNode.m_pObjectEventSink = pObject;
			pNode.m_pNextNode = null;

			// Return the node's ID plus the sub object ID
			return pNode.m_nID + (uint)nObjectID;
		}

        public uint GetObjectMapID(GLMapNode pNode)
		{
			if (pNode == null || pNode.m_pObjectEventSink == null)
				return 0;

			return pNode.m_nID;
		}

		public IObjectEventSink GetObject(uint nMapID)
		{
            // Search the list for an existing object map id
			uint nObjecID =  nMapID & 0xFFFF0000;

			for (GLMapNode pNode = m_pHeadNode; pNode != null; pNode = pNode.m_pNextNode)
			{
				if (pNode != null && pNode.m_pObjectEventSink != null)
				{
					// If the object ID is found set the sub object ID and return the object
					if(nObjecID == pNode.m_nID)
					{
						return pNode.m_pObjectEventSink;
					}
				}
			}
			return null;
		}
	
		#endregion

		GLMapNode m_pHeadNode;

		uint	m_nNextID;
		Size	m_sSize;
	}
	
}
