using System;
namespace TcpServerLib.SMTP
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
