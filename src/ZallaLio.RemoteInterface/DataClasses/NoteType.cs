/*
 * Kinds of note; Text is the only one and, as zero, the default.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	
	#region NoteType Enum
	public enum NoteType
	{
		Text
	}
	#endregion
	
}
