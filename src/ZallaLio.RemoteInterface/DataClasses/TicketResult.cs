/*
 * Progress record for a ticketed process. It holds overall and per-task percentages, the task
 * count and current task, plus result text and the current comment.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region TicketResult Struct
	[Serializable]
	public struct TicketResult
	{
		public string processname;
		public string options;
		public string ticket;
		public int percentCompleteOverall;
		public int numTasks;
		public int currentTask;
		public int percentCompleteTask;
		public string results;
		public string currentComment;
	}
	#endregion
	
}
