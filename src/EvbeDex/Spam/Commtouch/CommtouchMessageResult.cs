using System;

namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// The engine's verdict on one message. Stored with the spool header, so it is serializable.
    /// </summary>
    [Serializable]
    public class CommtouchMessageResult
    {
        public CommtouchAntiSpamLevel AntiSpamLevel;
        public CommtouchAntiVirusLevel AntiVirusLevel;
        public string RefID = "";
        public int Flags;
        /// <summary>
        /// The spam weight the settings give AntiSpamLevel.
        /// </summary>
        public int Weight;
        public bool Error;
        public string ErrorText = "";
        /// <summary>
        /// Set once the error has been written to a log, so later readers don't log it again.
        /// </summary>
        public bool ErrorLogged;
    }
}
