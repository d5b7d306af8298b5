using System;

namespace ZallaLio.Config.FileStorage
{
	/// <summary>
	/// The answer to a public download link: the file's name, when the link expires (null: never)
	/// and, for a password-protected link, its password.
	/// </summary>
	[Serializable]
	public class PublicFileStatus
	{
		public FileStatus Status { get; set; }
		public string FileName { get; set; } = string.Empty;
		public DateTime? Expiration { get; set; }
		public string PasswordIfApplicable { get; set; }
	}
}
