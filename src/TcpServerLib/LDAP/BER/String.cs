/*
 * Wraps an octet string whose text uses a caller-supplied character encoding, decoding it from an
 * element or encoding a value into one.
 */
using System;
using System.Text;

using TcpServerLib.LDAP.Utilities;


namespace TcpServerLib.LDAP.BER
{
  /// <summary>
  /// System.Text.Encoding is written out in full because the bare name Encoding here means the BER
  /// primitive/constructed enum.
  /// </summary>
  internal class String : BasicType
  {
    private string _value;


    public String (byte[] bytes, int index, bool includesTypeDefinition, System.Text.Encoding encoding)
      : base (bytes, index, includesTypeDefinition)
    {
      _value = encoding.GetString (DataBytes);
    }


    /// <summary>
    /// A typed element gets the OctetString tag. The reader must pass the same character encoding
    /// that was used here, or the decoded text will differ.
    /// </summary>
    public String (string value, bool includeTypeDefinition, System.Text.Encoding encoding)
    {
      if (includeTypeDefinition)
        BuildBasicType (encoding.GetBytes (value), DataType.OctetString, Encoding.Primitive);
      else
        BuildBasicType (encoding.GetBytes (value));

      _value = value;
    }


    public string Value
    {
      get
      {
        return _value;
      }
    }
  }
}
