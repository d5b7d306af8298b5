using System;

namespace ZallaLio.Config.GlobalSettings
{
	/// <summary>
	/// How the message search index is built.
	/// </summary>
	[Serializable]
	public class IndexSettings
	{
		public int MaxThreads = 1;
		public int ItemsToIndexPerPass = 100;
		public int SecondsInQueueBeforeIndex = 60;
		public int ItemsToIndexBeforeForcingGarbageCollection = 1000;
		public int IndexSegmentFileCountBeforeOptimization = 10;
		public int NumberOfDeletedDocumentsBeforeOptimize = 1000;
	}
}
