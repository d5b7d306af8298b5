using System;
using EvbeDex.ZallaLio.Common.Utilities;
using EvbeDex.Common.Networking;

namespace EvbeDex.ZallaLio.MailStore
{
  public class TemporaryIPBlocking
  {
    //Fields
    public string guid = Guid.NewGuid().ToString().ToLowerInvariant();
    /// <summary>
    /// Threshold and periods default to 0; their units are set by the code that applies them.
    /// </summary>
    public int tempBlockConnectionThreshold = 0;
    public int tempBlockPeriod = 0;
    public int tempBlockWatchPeriod = 0;
    public string notifyEmail = String.Empty;
    public IntrusionDetectionType type;
    public ServerType service;
    public string description = "";
    /// <summary>
    /// What an internal-spammer rule does to the sender; the monitor notifies in every case.
    /// </summary>
    public global::ZallaLio.RemoteInterface.DataClasses.IntrusionDetectionActionType action;

    #region Constructors

    public TemporaryIPBlocking()
    {
    }
    #endregion
  }
}
