using System;
using ZallaLio.Config.Virus;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Virus scanning of spooled messages, by a scanner or a command line program.
    /// spoolExecutableTimeOut is in seconds.
    /// </summary>
    [Serializable]
    public class VirusSettings
    {
        public VirusScannerType virusScanner = VirusScannerType.None;
        public VirusActionOption virusAction = VirusActionOption.InformSender;
        public string virusQuarentineDirectory = "";
        public bool virusCommandEnabled = false;
        public string virusCommandPath = "";
        public bool runExecutableOnSpoolMessages = false;
        public string spoolExecutableCmdLine = "";
        public int spoolExecutableTimeOut = 5;
        public bool spoolExecutableVisible = false;

    	// Carried for the newer web pages; the mail store does not read it yet.
    	public bool virusQuarantineEnabled = false;

    	public string virusQuarantineDirectory { get { return virusQuarentineDirectory; } set { virusQuarentineDirectory = value; } }
    	// Carried for the newer web pages; the mail store does not read it yet.
    	public int virusQuarantineDays = 0;
    }
}
