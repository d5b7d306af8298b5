using System;

namespace EvbeDex.ZallaLio.SPF
{
    /// <summary>
    /// SPF Check Result Type
    /// </summary>
    public enum SPFCheckResultType
    {
        /// <summary>
        /// Fail is 0, so an unassigned result reads as Fail.
        /// </summary>
        Fail,
        Pass,
        Neutral,
        SoftFail,
        TempError,
        PermError,
        None
    }
}
