/*
 * Pairs an address with a description as one SMTP authentication bypass entry.
 */
using System;

namespace ZallaLio.Config
{
    [Serializable]
    public sealed class SMTPAuthBypassItem
    {
        public string address = string.Empty;
        public string description = string.Empty;
    }
}
