/*
 * Wraps a BER boolean. The byte-array constructor lets BasicType parse the element at index and
 * then reads the flag from its data bytes. The other constructors build the bytes from a value and
 * keep that value alongside them.
 */
using System;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.BER
{
  internal class Bool : BasicType
  {
    private bool _value;


    public Bool (byte[] bytes, int index, bool includesTypeDefinition)
      : base (bytes, index, includesTypeDefinition)
    {
      _value = Bytes.GetBoolValue (DataBytes);
    }


    /// <summary>
    /// If includeTypeDefinition is false then it means we only have permission to
    /// send 1 byte.
    /// </summary>
    public Bool (bool value, bool includeTypeDefinition)
    {
      // With a type definition, the Boolean tag in primitive encoding goes in front of the single
      // data byte (1 for true, 0 for false); otherwise the untagged BuildBasicType overload is
      // used.
      if (includeTypeDefinition)
        BuildBasicType (new byte[]{(byte)(value ? 1 : 0)}, DataType.Boolean, Encoding.Primitive);
      else
        BuildBasicType (new byte[]{(byte)(value ? 1 : 0)});

      _value = value;
    }


    public Bool (int value, bool includeTypeDefinition)
    {
      if (includeTypeDefinition)
        BuildBasicType (Bytes.GetBytes (value), DataType.Boolean, Encoding.Primitive);
      else
        BuildBasicType (Bytes.GetBytes (value));

      // The bytes are Bytes.GetBytes(value) unchanged, but the flag is true only for a positive
      // int: 5 gives true, 0 or -1 give false.
      _value = value > 0;
    }


    public bool Value
    {
      get
      {
        return _value;
      }
    }
  }
}
