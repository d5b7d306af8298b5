/*
 * An exception that carries the addresses a forward was refused for and always reports the same
 * fixed message; for serialization the address array is stored as one comma-joined string and
 * split back by the protected constructor.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Summary description for ForwardNotAllowedException.
	/// </summary>
	[Serializable()]
	public class ForwardNotAllowedException:Exception,System.Runtime.Serialization.ISerializable
	{
		public override string Message
		{
			get
			{
				return "The forward is not allowed";
			}
		}

		/// <summary>
		/// Starts as an empty array; the public property exposes this same array and has no setter.
		/// </summary>
		public string[] failedAddresses = new string[0];
		public string[] FailedAddresses { get { return failedAddresses; } }

		#region Constructors

		public ForwardNotAllowedException() {}

		public ForwardNotAllowedException(string[] failedAddresses)
		{
			this.failedAddresses = failedAddresses;
		}

		#endregion
		#region Serialization

		protected ForwardNotAllowedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			string[] tokens;
			string val;

			// Each token is trimmed and lowercased, so a stored "Ab, Cd" becomes ["ab","cd"]; an
			// empty stored string splits into one empty entry rather than an empty array.
			val = info.GetString("failedAddresses");
			tokens = val.Split(',');
			failedAddresses = new string[tokens.Length];
			for(int i=0;i<tokens.Length;i++)
			{
				failedAddresses[i] = tokens[i].Trim().ToLowerInvariant();
			}
		}

		/// <summary>
		/// Joins with commas and no spaces, so ["x","y"] is stored as "x,y" and an empty array
		/// stores an empty string.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			string val = "";
			if(failedAddresses.Length > 0)
				val = failedAddresses[0];
			for(int i=1;i<failedAddresses.Length;i++)
			{
				val += ","+failedAddresses[i];
			}
			info.AddValue("failedAddresses",val);
		}
		#endregion
	}
}
