using System.Collections;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
    /// <summary>
    /// Represents a BER (Basic Encoding Rules) sequence.
    /// </summary>
    class Sequence : BasicType
    {
        ArrayList _objects;

        public Sequence()
        {
            _objects = new ArrayList();
            BuildBasicType( new byte[] {}, DataType.SequenceOrSequenceOf, Encoding.Constructed );
        }

        /// <summary>
        /// Adds a BER type to this sequence.
        /// </summary>
        /// <param name="obj">PDU type</param>
        public void Add( BasicType obj )
        {
            _objects.Add( obj );
            // The whole encoding is rebuilt on each add, so the length always matches the
            // contents; n adds copy O(n²) bytes.
            BuildBasicType( Bytes.Join( DataBytes, obj.AllBytes ), DataType.SequenceOrSequenceOf, Encoding.Constructed );
        }
    }
}
