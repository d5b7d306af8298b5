using System;
using System.Collections.Generic;

namespace ZallaLio.Config.MailingLists
{
	[Serializable]
	public class MailingList
	{
		/// <summary>Unique identifier for the list</summary>
		public int ID { get; set; }
		/// <summary>Date and time the list was created</summary>
		public DateTime CreatedOn { get; set; }
		/// <summary>Date and time the list was last edited</summary>
		public DateTime EditedOn { get; set; }
		/// <summary>Description of the list</summary>
		public string Description { get; set; }
		/// <summary>The email address of the list</summary>
		public string ListAddress { get; set; }
		/// <summary>The email address of the moderator of the list</summary>
		public string ModeratorAddress { get; set; }
		/// <summary>Which users have posting permissions</summary>
		public MailingListPostingPermissions PostingPermissions { get; set; }
		/// <summary>True if the list should reply to the list instead of individual users</summary>
        [Obsolete("Deprecated: should use ListReplyToAddress")]
		public bool ReplyToList { get; set; }
		/// <summary>Whether the list should disable the LIST command</summary>
		public bool DisableListCommand { get; set; }
		/// <summary>Whether the list allows subscribes or just uses the manual subscriber list</summary>
		public bool DisableSubscriptions { get; set; }
		/// <summary>Whether the list allows digests or not</summary>
		public bool EnableDigest { get; set; }
		/// <summary>Whether the list allows a poster-only list or not</summary>
		public bool EnablePosterList { get; set; }
		/// <summary>Whether the list uses a custom subject</summary>
		public bool PrependSubject { get; set; }
		/// <summary>The custom subject of the list if used</summary>
		public string Subject { get; set; }
		/// <summary>Whether the subscribe and unsubscribe functions require a password</summary>
		public bool RequirePassword { get; set; }
		/// <summary>The password required for subscribe and unsubscribe functions</summary>
		public string Password { get; set; }
		/// <summary>Whether the list should attach a header at the top of each message</summary>
		public bool UseHeader { get; set; }
		/// <summary>Whether the list should attach a footer at the bottom of each message</summary>
		public bool UseTrailer { get; set; }
		/// <summary>Whether the list should allow users to unsubscribe by just putting "unsubscribe" in the subject of a message to the list</summary>
		public bool AllowUnsubscribeViaSubject { get; set; }
		/// <summary>The maximum size of a message allowed in byte, default is 0 for unlimited</summary>
		public int MaxMessageSize { get; set; }
		/// <summary>Whether the list should limit the number of messages sent per hour</summary>
		public bool MaxMessagesSentPerHourEnabled { get; set; }
		/// <summary>The maximum number of messages sent per hour if enabled</summary>
		public int MaxMessagesSentPerHour { get; set; }
		/// <summary>Whether the list should limit the bandwidth of outgoing messages</summary>
		public bool MaxSmtpOutBandwidthPerHourEnabled { get; set; }
		/// <summary>The maximum number of MB allowed in outgoing messages if enabled</summary>
		public int MaxSmtpOutBandwidthPerHour { get; set; }
		/// <summary>Whether the list is disabled or not</summary>
		public bool Disabled { get; set; }
		/// <summary>Whether to send a subscribe email to the list when a user subscribes</summary>
		public bool SendSubscribeEmail { get; set; }
		/// <summary>Whether to send an unsubscribe email to the list when a user unsubscribes</summary>
		public bool SendUnsubscribeEmail { get; set; }
		/// <summary>The digest mailbox if digest lists are enabled</summary>
		public string DigestMailbox { get; set; }
		/// <summary>The subject of the digest email if digest lists are enabled</summary>
		public string DigestSubject { get; set; }
		/// <summary>Whether to strip non-text attachments</summary>
		public bool DigestStripNonTextAttachments { get; set; }
		/// <summary>Whether to use a separator between each message in the digest</summary>
		public bool DigestUseSeparator { get; set; }
		/// <summary>Whether to use a custom header in the digest</summary>
		public bool DigestUseHeader { get; set; }
		/// <summary>Whether to use a custom trailer in the digest</summary>
		public bool DigestUseTrailer { get; set; }
		/// <summary>The digest send trigger size determines when an email can trigger a send</summary>
		public int DigestSendTriggerSize { get; set; }
		/// <summary>The digest trigger type determines what will trigger a send</summary>
		public MailingListDigestSendTriggerType DigestSendTriggerType { get; set; }
		/// <summary>The digest send type determines what subscribers get digests</summary>
		public MailingListDigestSendType DigestSendType { get; set; }
		/// <summary>The last date a digest was sent on</summary>
		public DateTime DigestLastSendDate { get; set; }
		/// <summary>The next date a digest should send</summary>
		public DateTime DigestNextSendDate { get; set; }
        /// <summary>Whether the list requires double opt in confirmation.</summary>
        public bool DoubleOptIn { get; set; }
        /// <summary>Whether the list disable list error replies.</summary>
        public bool DisableListErrorReplies { get; set; }
        /// <summary>The To address for this list.</summary>
        public string ListToAddress { get; set; }
        /// <summary>The From address for this list.</summary>
        public string ListFromAddress { get; set; }
        /// <summary>The Reply To address for this list when ReplyToList is true.</summary>
        public string ListReplyToAddress { get; set; }
        /// <summary>List of all the list system messages.</summary>
        public List<SystemMessage> SystemMessages { get; set; }
        // Carried for the list settings page; mailinglist.db has no columns for them yet, so
        // they are not stored.
        /// <summary>Whether the list uses its own unsubscribe link text.</summary>
        public bool CustomUnsubscribe { get; set; }
        /// <summary>The list's own unsubscribe link text.</summary>
        public string UnsubscribeText { get; set; }

		/// <summary>
		/// Strings start empty rather than null and the digest defaults to weekly for both
		/// subscriber kinds; other numbers and flags take their type defaults, so MaxMessageSize 0
		/// means unlimited.
		/// </summary>
		public MailingList()
		{
			this.Description = string.Empty;
			this.ListAddress = string.Empty;
			this.ModeratorAddress = string.Empty;
			this.PostingPermissions = MailingListPostingPermissions.Moderator;
			this.Subject = string.Empty;
			this.Password = string.Empty;
			this.DigestMailbox = string.Empty;
			this.DigestSubject = string.Empty;
			this.DigestSendTriggerType = MailingListDigestSendTriggerType.Weekly;
			this.DigestSendType = MailingListDigestSendType.Both;
            this.ListToAddress = string.Empty;
            this.ListFromAddress = string.Empty;
            this.ListReplyToAddress = string.Empty;
		}
	}
}
