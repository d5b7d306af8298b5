using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.FileStorage
{
	/// <summary>
	/// A storage folder of that name is there already.
	/// </summary>
	[Serializable]
	public class DirectoryAlreadyExistsException : Exception
	{
		public DirectoryAlreadyExistsException(string message) : base(message)
		{
		}

		protected DirectoryAlreadyExistsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
