namespace EvbeDex.ZallaLio.GroupFileAccess
{
	/// <summary>
	/// Boundary for group message
	/// </summary>
	public class GroupMessageBoundary
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="startOffset">Start offset</param>
		/// <param name="endOffset">End offset</param>
		public GroupMessageBoundary(long startOffset, long endOffset)
		{
			this.startOffset = startOffset;
			this.endOffset = endOffset;
		}
		/// <summary>
		/// Start offset
		/// </summary>
		public long startOffset = 0;
		/// <summary>
		/// End offset
		/// </summary>
		public long endOffset = 0;
	}

}
