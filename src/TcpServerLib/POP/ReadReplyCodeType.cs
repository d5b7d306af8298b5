using System;
namespace TcpServerLib.POP
{
	//ReadRply return codes
	///<summary>
	/// ReadReplyCodeType ENUM
	///</summary>
	public enum ReadReplyCodeType
	{
		///<summary>
		/// Enum OK
		///</summary>
		OK,
		///<summary>
		/// Enum TimeOut
		///</summary>
		TimeOut,
		///<summary>
		/// Enum LengthExceeded
		///</summary>
		LengthExceeded,
		///<summary>
		/// Enum UnknownError
		///</summary>
		UnknownError
	}
}
