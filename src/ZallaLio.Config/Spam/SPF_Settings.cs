using System;

namespace ZallaLio.Config.Spam
{
    /// <summary>
    /// Weights per SPF result; a negative weight such as wtPass lowers the spam weight of a
    /// message.
    /// </summary>
    [Serializable]
    public sealed class SPF_Settings
    {
        public bool enabled = true;
        public int wtPass = -10;
        public int wtFail = 30;
        public int wtSoftFail = 10;
        public int wtNeutral = 0;
        public int wtNone = 0;
        public int wtNoRecord = 0;
        public int wtTempError = 0;
        public int wtPermError = 0;
        public bool smtpEnabled = false;
        public bool smtpOutEnabled = false;

    	// Carried for the newer web pages; the mail store does not rewrite senders (SRS) yet.
    	public bool enableSRS = false;
    }
}
