#region

using System;

#endregion

namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Locates a message, identified by uid, inside a group file by its byte offsets.
	/// </summary>
	public class GroupFileItem
	{
		public uint uid = 0;
		public long startOffset = 0;
		public long endOffset = 0;

		public GroupFileItem(uint uid, long startOffset, long endOffset)
		{
			this.uid = uid;
			this.startOffset = startOffset;
			this.endOffset = endOffset;
		}

		/// <summary>
		/// Message size
		/// </summary>
		public long Size
		{
			get
			{
				// Treats endOffset as exclusive; offsets 100 to 250 give 150 bytes.
				return this.endOffset - this.startOffset;
			}
		}

		/// <summary>
		/// To String
		/// </summary>
		/// <returns>The uid, start offset, and end offset of the item</returns>
		public override string ToString()
		{
			// Prints, for example, "7: 100 to 250".
			return string.Format("{0}: {1} to {2}", this.uid, this.startOffset, this.endOffset);
		}
	}
}
