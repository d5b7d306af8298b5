using System;
using System.Text;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
    /// <summary>
    /// Base class for implementing a BER (Basic Encoding Rules) type.
    /// </summary>
    abstract class BasicType
    {
        Identifier _typeDefinition;
        DataLength _dataLength;
        byte[] _dataValue;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public BasicType() {}

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="bytes">Source byte array containing BER type</param>
        /// <param name="index">Zero-based array index; indicates the starting position of the BER type</param>
        /// <param name="includesTypeDefinition">Indicates whether the type definition is included</param>
        public BasicType( byte[] bytes, int index, bool includesTypeDefinition )
        {
            BuildBasicType( bytes, index, includesTypeDefinition );
        }

        /// <summary>
        /// Initializes the object with BER type information.
        /// </summary>
        /// <param name="bytes">Source byte array containing BER type</param>
        /// <param name="index">Zero-based array index; indicates the starting position of the BER type</param>
        /// <param name="includesTypeDefinition">Indicates whether the type definition is included</param>
        protected void BuildBasicType( byte[] bytes, int index, bool includesTypeDefinition )
        {
            // The index must point inside the array before any byte is read.
            Contract.Array.RequireIndex( bytes, index );
                
            if( includesTypeDefinition )
            {
                _typeDefinition = new Identifier( bytes[ index ] );
                index++;
            }

            // The length follows the identifier byte when there is one, so index has already moved
            // past it.
            _dataLength = new DataLength( bytes, index );
            // A zero length gives an empty array rather than null, so AllBytes can always join it.
            if( _dataLength.Value > 0 )
                _dataValue = ExtractData( bytes, index + _dataLength.Bytes.Length, _dataLength );
            else
                _dataValue = new byte[0];
        }

        /// <summary>
        /// Extracts the data bytes described by the given length, making sure they lie within the source array.
        /// </summary>
        private static byte[] ExtractData( byte[] bytes, int start, DataLength length )
        {
            // Uses long so start + length cannot overflow; a length past the buffer throws and
            // aborts the session.
            if( length.Value < 0 || start < 0 || (long)start + length.Value > bytes.Length )
                throw new BadDataException( "BER data length exceeds the available data." );

            return Bytes.Extract( bytes, start, length.Value );
        }

        protected void BuildBasicType( byte[] bytes )
        {
            _typeDefinition = null;
            // No identifier, so AllBytes holds only the length bytes and the data.
            _dataLength = new DataLength( bytes.Length );
            _dataValue = bytes;
        }

        protected void BuildBasicType( byte[] bytes, int index )
        {
            _typeDefinition = null;
            _dataLength = new DataLength( bytes, index );
            _dataValue = ExtractData( bytes, index + _dataLength.Bytes.Length, _dataLength );
        }

        protected void BuildBasicType( byte[] bytes, DataType type, Encoding encoding )
        {
            _typeDefinition = new Identifier( Class.Universal, encoding, type );
            _dataLength = new DataLength( bytes.Length );
            _dataValue = bytes;
        }

        /// <summary>
        /// Gets a value indicating whether the BER type includes the type definition.
        /// </summary>
        public bool IncludesTypeDefinition
        {
            get { return _typeDefinition != null; }
        }

        /// <summary>
        /// Gets the BER data bytes.
        /// </summary>
        public byte[] DataBytes
        {
            get { return _dataValue; }
        }

        /// <summary>
        /// Gets the BER type as bytes, inluding all parts from the type definition through the data.
        /// </summary>
        public byte[] AllBytes
        {
            get 
            {
                // A type that was never built serializes to nothing.
                if( _dataLength == null )
                    return new byte[] {};

                if( IncludesTypeDefinition )
                    return Bytes.Join(  new byte[] { _typeDefinition.Byte },
                                        _dataLength.Bytes,
                                        _dataValue );

                return Bytes.Join( _dataLength.Bytes, _dataValue );
            }
        }

        /// <summary>
        /// Gets the type of this BER object.
        /// </summary>
        public DataType Type
        {
            // Throws when no type definition is present.
            get { return _typeDefinition.Type; }
        }

        /// <summary>
        /// Gets the BER data length.
        /// </summary>
        public DataLength DataLength
        {
            get { return _dataLength; }
        }

        /// <summary>
        /// Gets the BER type identifier.
        /// </summary>
        public Identifier Identifier
        {
            get { return _typeDefinition; }
        }
    }
}
