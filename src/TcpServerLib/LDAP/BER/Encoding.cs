namespace TcpServerLib.LDAP.BER
{
    /// <summary>
    /// Encoding
    /// </summary>
    internal enum Encoding
    {
        /// <summary>
        /// Primitive
        /// </summary>
        Primitive            = 0x00,
        /// <summary>
        /// Constructed
        /// </summary>
        Constructed          = 0x01
    }
}
