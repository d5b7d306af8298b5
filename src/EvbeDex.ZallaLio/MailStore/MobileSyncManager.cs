namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Told by the IMAP server when a user who syncs through optimized mailbox sync records
	/// (MailSettings.UseMobileSyncOptimization) renames or deletes a folder, so that the records of
	/// the old folder go. The service keeps no such records, so there is nothing to purge and the
	/// call does nothing.
	/// </summary>
	public class MobileSyncManager
	{
		/// <summary>
		/// A thread-pool callback; userName is the user whose folders changed.
		/// </summary>
		public void SyncOptimizedMailboxesCallback(object userName)
		{
		}
	}
}
