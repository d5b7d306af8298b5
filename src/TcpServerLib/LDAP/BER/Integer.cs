/*
 * Wraps a BER integer, either parsed from an encoded element or built from an int with or without
 * its tag and length.
 */
using TcpServerLib.LDAP.Utilities;


namespace TcpServerLib.LDAP.BER
{
  internal class Integer : BasicType
  {
    private int _value;


    public Integer (byte[] bytes, int index, bool includesTypeDefinition)
      : base (bytes, index, includesTypeDefinition)
    {
      _value = Bytes.BuildInt (DataBytes);
    }


    public Integer (int value, bool includeTypeDefinition)
    {
      if (includeTypeDefinition)
        BuildBasicType (Bytes.GetBytes (value), DataType.Integer, Encoding.Primitive);
      else
        BuildBasicType (Bytes.GetBytes (value));

      // Value is read back from the built data bytes rather than copied from the argument, so it
      // matches exactly what Bytes.GetBytes encoded.
      _value = Bytes.BuildInt (DataBytes);
    }


    public int Value
    {
      get
      {
        return _value;
      }
    }
  }
}
