using System;

namespace EvbeDex.Spam.Commtouch
{
    /// <summary>
    /// The engine parts a licence covers.
    /// </summary>
    [Flags]
    public enum CommtouchCapability
    {
        SpamDefense = 1,
        Antivirus = 2
    }
}
