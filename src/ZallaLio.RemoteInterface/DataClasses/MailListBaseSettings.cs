/*
 * Serializable set of mail list options with defaults: posting limited to subscribers, throttling
 * flags off, and subscribe and unsubscribe emails on.
 */
using System;
namespace ZallaLio.RemoteInterface.DataClasses
{
  /// <summary>
  /// Class acting as a container for all the individual mail list settings
  /// </summary>
  [Serializable]
  public class MailListBaseSettings
  {
    // Basic settings
    public string moderator = "";
    public string description = "";

    // Restrictions
    public MailListPostOptions postingPermissions = MailListPostOptions.SubscribersOnly;
    /// <summary>
    /// Both size limits start at zero.
    /// </summary>
    public int maxMessageSize = 0;
    public int recipientsPerMessage = 0;

    // Throttling Settings
    public bool maxMessagesSentPerHourEnabled = false;
    /// <summary>
    /// Each hourly limit is paired with the flag before it; both flags start false while the limits
    /// keep 5000 and 100.
    /// </summary>
    public int maxMessagesSentPerHour = 5000;
    public bool maxSmtpOutBandwidthPerHourEnabled = false;
    public int maxSmtpOutBandwidthPerHour = 100;

    // Advanced settings
    public bool allowUnsubscribeViaSubject = false;
    public bool disableListCommand = false;
    public bool disableSubscriptions = false;
    public bool enableDigest = false;
    public bool enablePosterList = false;
    public bool prependSubject = false;
    public bool replyToList = false;
    /// <summary>
    /// The password field starts empty, alongside requirePassword starting false.
    /// </summary>
    public bool requirePassword = false;
    public bool useHeader = false;
    public bool useTrailer = false;
    public bool disabled = false;
    public string password = "";
    public string subject = "";
    public bool sendSubscribeEmail = true;
    public bool sendUnsubscribeEmail = true;

  }
}
