using System;

namespace TcpServerLib.LDAP.BER
{
    /// <summary>
    /// Datatype
    /// </summary>
    internal enum DataType
    {
        /// <summary>
        /// Boolean
        /// </summary>
        Boolean                 = 0x01,
        /// <summary>
        /// Integer
        /// </summary>
        Integer                 = 0x02,
        /// <summary>
        /// Bit String
        /// </summary>
        BitString               = 0x03,
        /// <summary>
        /// Octet String
        /// </summary>
        OctetString             = 0x04,
        /// <summary>
        /// Null
        /// </summary>
        Null                    = 0x05,
        /// <summary>
        /// Object Identifier
        /// </summary>
        ObjectIdentifier        = 0x06,
        /// <summary>
        /// Object Descriptor
        /// </summary>
        ObjectDescriptor        = 0x07,
        /// <summary>
        /// External and Instance of
        /// </summary>
        ExternalAndInstanceOf   = 0x08,
        /// <summary>
        /// Real
        /// </summary>
        Real                    = 0x09,
        /// <summary>
        /// Enumerated
        /// </summary>
        Enumerated              = 0x0a,
        /// <summary>
        /// EmbededPdv
        /// </summary>
        EmbededPdv              = 0x0b,
        /// <summary>
        /// Utf8String
        /// </summary>
        Utf8String              = 0x0c,
        /// <summary>
        /// RelativeObjectIdentifier
        /// </summary>
        RelativeObjectIdentifier= 0x0d,
        /// <summary>
        /// Sequence or SequenceOf
        /// </summary>
        SequenceOrSequenceOf    = 0x10,
        /// <summary>
        /// Set or SetOf
        /// </summary>
        SetOrSetOf              = 0x11
    }
}
