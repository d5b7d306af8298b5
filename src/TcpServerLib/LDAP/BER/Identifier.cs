/*
 * Holds one BER identifier octet together with its three parts: the class in the top two bits, the
 * primitive/constructed flag in bit 5, and the tag number in the low five bits. One constructor
 * splits a received byte and the other packs the parts into one byte.
 */
using System;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
  internal class Identifier
  {
    private byte _byte;
    private Class _class;
    private Encoding _encoding;
    private DataType _type;


    public Identifier (byte @byte)
    {
      _byte = @byte;
      _class = (Class) ((@byte >> 6) & 0x03);
      _encoding = (Encoding) ((@byte >> 5) & 0x01);
      _type = (DataType) (@byte & 0x1F);
    }


    public Identifier (Class @class, Encoding encoding, DataType type)
    {
      // Example: class 1 (64), encoding 1 (32), type 16 gives 0x70, and the byte constructor
      // splits 0x70 back into class 1, encoding 1 and type 16.
      _byte = (byte) (((int) @class << 6) + ((int) encoding << 5) + (byte) type);
      _class = @class;
      _encoding = encoding;
      _type = type;
    }


    public byte Byte
    {
      get
      {
        return _byte;
      }
    }


    public Class BerClass
    {
      get
      {
        return _class;
      }
    }


    public Encoding BerEncoding
    {
      get
      {
        return _encoding;
      }
    }


    public DataType Type
    {
      get
      {
        return _type;
      }
    }
  }
}
