using System;
using System.Web.Services;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Users;
using EvbeDex;
using EvbeDex.Common.Attributes;
using RenbeRix.HelperClasses.AutoDiscover;
using Spam = ZallaLio.Config.Spam;

namespace RenbeRix.Services
{
    /// <summary>
    /// Result class for GetCommandLineAvSettings
    /// </summary>
    public class GetCommandLineAvSettingsResult : GenericResult
    {
        /// <summary>
        /// Settings for CommandLine AV.
        /// </summary>
        [WSD("Item details, as defined in the CommandLineAvSettings class")]
        public CommandLineAvSettings settings;
    }

    /// <summary>
    /// Result class for GetCommtouchZeroHourSettings
    /// </summary>
    public class GetCommtouchZeroHourSettingsResult : GenericResult
    {
        /// <summary>
        /// Settings for Commtouch Zero-Hour.
        /// </summary>
        [WSD("Item details, as defined in the CommtouchZeroHourSettings class")]
        public CommtouchZeroHourSettings Settings;
    }

    /// <summary>
    /// Helper class to get/retrieve Antivirus Options
    /// </summary>
    public class AntivirusOptionsSettings
    {
        /// <summary>
        /// Length of items in quarantine
        /// </summary>
        [WSD("Number of days to keep Quaratine items. 0, 15, or 30 days")]
        public int QuarantineLength;

        /// <summary>
        /// ClamAV
        /// </summary>
        [WSD("True to enable ClamAV")]
        public bool EnableClamAv;

        /// <summary>
        /// CommandLine AV
        /// </summary>
        [WSD("True to enable command-line AV")]
        public bool EnableCommandLineAv;

        /// <summary>
        /// Commtouch Zero-Hour Antivirus
        /// </summary>
        [WSD("True to enable CommTouch Zero-Hour Antivirus")]
        public bool EnableCommTouchAv;

    }

    /// <summary>
    /// Helper class to get/retrieve ClamAV Settings
    /// </summary>
    public class ClamAvSettings
    {
        /// <summary>
        /// IP Address of Clam AV server
        /// </summary>
        [WSD("IP address of Clam AV Sever")]
        public string ClamIpAddress;

        /// <summary>
        /// Port of Clam
        /// </summary>
        [WSD("Clam AV port")]
        public int ClamPort;

        /// <summary>
        /// Check if it's running in remote server mode
        /// </summary>
        [WSD("true for remote server")]
        public bool IsRemoteServer;

        /// <summary>
        /// Amount of time to wait for remote server to timeout.
        /// </summary>
        [WSD("Timeout in seconds")]
        public int Timeout;

        /// <summary>
        /// What is the number of failures Clam AV can have before it's considered disabled
        /// </summary>
        [WSD("Number of failures before disable")]
        public int NumOfFailures;
    }

    /// <summary>
    /// Helper class to get/retrieve Realtime AV Settings
    /// </summary>
    public class RealtimeAvSettings
    {
        /// <summary>
        /// Directory for quarantine item
        /// </summary>
        [WSD("Quarantine Directory")]
        public string QuarnentineDirectory;
    }

    /// <summary>
    /// Helper class to get/retrieve Command Line AV Settings
    /// </summary>
    public class CommandLineAvSettings
    {
        /// <summary>
        /// Command line that is entered to run against
        /// </summary>
        [WSD("Command Line to be added")]
        public string CommandLine;
    }

    /// <summary>
    /// Helper class to get/retrieve Commtouch Zero-Hour Settings
    /// </summary>
    public class CommtouchZeroHourSettings
    {
        /// <summary>
        /// Virus Result Action Setting
        /// </summary>
        [WSD("Virus Result Action")]
        public Spam.CommtouchAntiVirusAction VirusResultAction;

        /// <summary>
        /// High Result Action Setting
        /// </summary>
        [WSD("High Result Action")]
        public Spam.CommtouchAntiVirusAction HighResultAction;

        /// <summary>
        /// Medium Result Action Setting
        /// </summary>
        [WSD("Medium Result Action")]
        public Spam.CommtouchAntiVirusAction MediumResultAction;
    }
}
