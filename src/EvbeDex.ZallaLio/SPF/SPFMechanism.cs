using System;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.SPF
{
    #region Enums

    /// <summary>
    /// Result of SPF Mechanism check
    /// </summary>
    public enum MechanismResult
    {
        /// <summary>
        /// Match is 0, so a default value of this type reads as Match.
        /// </summary>
        Match,
        NotMatch,
        Exception
    };

    /// <summary>
    /// Prefix attached to SPF item
    /// </summary>
    public enum MechanismPrefix
    {
        /// <summary>
        /// Neutral is 0, so a default value of this type reads as Neutral.
        /// </summary>
        Neutral,
        Pass,
        Fail,
        SoftFail
    };

    /// <summary>
    /// Type of SPF Mechanism
    /// </summary>
    public enum MechanismType
    {
        /// <summary>
        /// All is 0, so a default value reads as All rather than Unknown.
        /// </summary>
        All,
        Include,
        A,
        Mx,
        Ptr,
        Ip4,
        Ip6,
        Exists,
        Unknown
    };

    #endregion
}
