namespace TcpServerLib.LDAP.BER
{
    /// <summary>
    /// Class
    /// </summary>
    internal enum Class
    {
        /// <summary>
        /// Universal
        /// </summary>
        Universal            = 0x00,
        /// <summary>
        /// Application
        /// </summary>
        Application          = 0x01,
        /// <summary>
        /// ContextSpecific
        /// </summary>
        ContextSpecific      = 0x02,
        /// <summary>
        /// Private
        /// </summary>
        Private              = 0x03
    }
}
