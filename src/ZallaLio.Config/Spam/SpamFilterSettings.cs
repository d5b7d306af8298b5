/*
 * Groups plain settings classes for the spam and virus checks. They cover a ClamD connection,
 * DomainKeys weights, two SpamAssassin variants, greylisting, Commtouch scores and actions,
 * reverse DNS, Declude and Bayesian filtering. Each class is a serializable set of public fields
 * whose defaults come from initializers. CommtouchSettings is the only one that computes anything:
 * it derives its lowest and highest spam weight from its five level weights.
 */
using System;
using EvbeDex.Common;

namespace ZallaLio.Config.Spam
{
    [Serializable]
    public sealed class ClamDSettings
    {
        public System.DateTime VirusDefs = DateTime.MinValue;
        public bool Enabled = false;
        public bool Remote = false;
        public string IP = "127.0.0.1";
        public int Port = 3310;
        public int Timeout = 10000;
        public int FailuresBeforeRestart = 5;
    }

    [Serializable]
    public sealed class DK_Settings
    {
        public int wtNone = 0;
        public int MaxMessageSign = 0;
        public bool enabled = true;
        public int wtPass = -10;
        public int wtFail = 30;
        public int MaxMessageVerify = 1;
        public int MaxKeySize = 1024;
    }

    [Serializable]
    public sealed class SpamAssassinSettings
    {
        public bool Enabled = false;
        public bool EnabledOut = false;
        /// <summary>
        /// There is no initializer, so HeaderLogOption starts at the enum's zero value.
        /// </summary>
        public InternalSpamAssassinHeaderLogOption HeaderLogOption;
        /// <summary>
        /// The three recommended weights are 10, 20 and 30, the same as the low, medium and high
        /// spam level weights in SpamCheckSettings.
        /// </summary>
        public int RecommendedWeight_Low = 10;   // Low spam Weight
        public int RecommendedWeight_Medium = 20;   // Med spam Weight
        public int RecommendedWeight_High = 30;   // High spam Weight
        public int Timeout = 5;
        public int Attempts = 5;
        public int LoadBalanceAlg = 1;
        public int CheckTimeout = 60000;
        public int FailuresBeforeRestart = 5;
    }

    [Serializable]
    public sealed class InternalSpamAssassinSettings
    {
        public bool Enabled = false;
        public bool EnabledOut = false;
        /// <summary>
        /// There is no initializer here either, so HeaderLogOption starts at the enum's zero value.
        /// </summary>
        public InternalSpamAssassinHeaderLogOption HeaderLogOption;
        public int RecommendedWeight_Low = 10;   // Low spam Weight
        public int RecommendedWeight_Medium = 20;   // Med spam Weight
        public int RecommendedWeight_High = 30;   // High spam Weight
        public string DataFilesPath = "SAData"; // this could be a full path like "c:\em7\data\rules" OR a relative path "SAData" and we append this to the <ZallaLio home>\WorkerService\
        public double Threshold = 6.3; // This is a global config - not to be changed by user
    }

    [Serializable]
    public sealed class GreylistSettings
    {
        public bool UserOverrideEnabled = false;
        public bool Enabled = false;
        public bool EnableForIpWithUnknownCountry = false;

        // New greylisting options
        public int BlockPeriodInMinutes = 15;
        /// <summary>
        /// The units are in the names. The block period and passed-message expiry are in minutes
        /// (15, and 360, which is six hours), and record expiry is in days.
        /// </summary>
        public int PassedMessageExpirationInMinutes = 360;
        public int RecordExpirationInDays = 36;
        public GreyListFilterOption FilterOption = GreyListFilterOption.EveryoneNotSpecified;

        public bool SpamThresholdEnabled = false;
        public int SpamThreshold = 30; // Not greylisted if spam score is higher then this number.

    }

    [Serializable]
    public sealed class CommtouchSettings
    {
        public bool AntiSpamEnabled = false;
        public bool AntiSpamEnabledOut = false;
        public bool AntiVirusEnabled = false;
        public int NoneWeight = 0;

        // Spam levels
        public int UnknownWeight = 0; // As of 5.1 Even if this is set to 0 it will be added to the spam weight.
        public int SuspectWeight = 10;
        public int BulkWeight = 30;
        public int ConfirmedWeight = 30;

        // Antivirus actions
        public CommtouchAntiVirusAction MediumAntiVirusAction;
        /// <summary>
        /// Each antivirus action is paired with a data string, which is empty by default.
        /// </summary>
        public string MediumAntiVirusActionData = string.Empty;
        public CommtouchAntiVirusAction HighAntiVirusAction = CommtouchAntiVirusAction.MoveToJunk;
        public string HighAntiVirusActionData = string.Empty;
        public CommtouchAntiVirusAction VirusAntiVirusAction = CommtouchAntiVirusAction.Delete;
        public string VirusAntiVirusActionData = string.Empty;

        // Convenience
        public int LowestWeight { get { int lowest = NoneWeight; if (UnknownWeight < lowest) lowest = UnknownWeight; if (SuspectWeight < lowest) lowest = SuspectWeight; if (BulkWeight < lowest) lowest = BulkWeight; if (ConfirmedWeight < lowest) lowest = ConfirmedWeight; return lowest; } }
        /// <summary>
        /// Scans the five level weights starting from ConfirmedWeight and keeps the largest. With
        /// the defaults 0, 0, 10, 30 and 30 it returns 30, and LowestWeight, which scans the same
        /// five from NoneWeight, returns 0. Both recompute on every read, so they follow any change
        /// to the weights.
        /// </summary>
        public int HighestWeight { get { int highest = ConfirmedWeight; if (BulkWeight > highest) highest = BulkWeight; if (SuspectWeight > highest) highest = SuspectWeight; if (UnknownWeight > highest) highest = UnknownWeight; if (NoneWeight > highest) highest = NoneWeight; return highest; } }
    }

    [Serializable]
    public class ReverseDnsSettings
    {
        public bool Enabled = false;
        public bool SmtpEnabled = false;
        public bool OutgoingSmtpEnabled = false;
        public int Weight = 10;
    }

    [Serializable]
    public class DecludeSettings
    {
        public bool Enabled = false;
        public bool EnabledOut = false;
        public int RecommendedWeight_Low = 10;   // Low spam Weight
        public int RecommendedWeight_Medium = 20;   // Med spam Weight
        public int RecommendedWeight_High = 30;   // High spam Weight
    }

    [Serializable]
    public class BayesianSettings
    {
        public bool FilteringEnabled = false;
        public bool OutFilteringEnabled = false;
        public int MaxMBForBayesianStats = 10;
        public int ProcessBayesianStatsThreshold = 3000;
        public int FilteringWeight = 10;
    }
}
