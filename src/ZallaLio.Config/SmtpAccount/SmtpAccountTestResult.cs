/*
 * Holds one SMTP account test outcome: a success flag, a result code and an error message.
 */
using System;

namespace ZallaLio.Config.SmtpAccount
{
    [Serializable]
    public class SmtpAccountTestResult
    {
        public bool success = false;
        public SmtpTestResults result = SmtpTestResults.Unknown;
        public string errorMessage = string.Empty;
    }
}
