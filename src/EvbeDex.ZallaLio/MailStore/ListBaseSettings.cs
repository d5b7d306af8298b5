/*
 * Holds a mailing list's base settings as public fields: who may post, size and recipient limits,
 * digest and poster-list switches, subject prefix, header and trailer, password and subscription
 * behaviour. A new instance starts with moderator-only posting, reply-to-list on, and subscribe
 * and unsubscribe emails enabled.
 */
namespace EvbeDex.ZallaLio.MailStore
{
	public class ListBaseSettings
	{
		public PostPermissionType	postingPermissions			= PostPermissionType.Moderator;
		public int					maxMessageSize				= 0;
		public int					recipientsPerMessage		= 0;
 		public bool					allowUnsubscribeViaSubject  = false;
		public bool					disableListCommand			= false;
		public bool					disableSubscriptions		= false;
		public bool					enableDigest				= false;
		public bool					enablePosterList			= false;
		public bool					prependSubject				= false;
		public bool					replyToList					= true;
		public bool					requirePassword				= false;
		public string				password					= "";
		public string				subject						= "";
		public bool					useHeader					= false;
		public bool					useTrailer					= false;
		public bool					disabled					= false;
		public bool					sendSubscribeEmail			= true;
		public bool					sendUnsubscribeEmail		= true;
		
		public ListBaseSettings()
		{
		
		}
	}
}
