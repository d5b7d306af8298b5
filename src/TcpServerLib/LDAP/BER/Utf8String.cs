/*
 * The UTF-8 counterpart of the String wrapper: it parses an element and decodes its data bytes as
 * UTF-8, or it encodes a string as UTF-8 and tags it as an OctetString when a type definition is
 * wanted.
 */
using System.Text;

namespace TcpServerLib.LDAP.BER
{
  internal class Utf8String : BasicType
  {
    private string		_value;


    public Utf8String (byte[] bytes, int index, bool includesTypeDefinition)
      : base (bytes, index, includesTypeDefinition)
    {
      _value = System.Text.Encoding.UTF8.GetString (DataBytes);
    }


    public Utf8String (string value, bool includeTypeDefinition)
    {
      if (includeTypeDefinition)
        BuildBasicType (System.Text.Encoding.UTF8.GetBytes (value), DataType.OctetString, Encoding.Primitive);
      else
        BuildBasicType (System.Text.Encoding.UTF8.GetBytes (value));

      _value = value;
    }


    /// <summary>
    /// This single-argument form always writes the identifier and length, the same as passing true
    /// to the two-argument constructor.
    /// </summary>
    public Utf8String (string value)
    {
      BuildBasicType (System.Text.Encoding.UTF8.GetBytes (value), DataType.OctetString, Encoding.Primitive);
      _value = value;
    }


    /// <summary>
    /// Returns decoded value
    /// </summary>
    public string Value
    {
      get
      {
        return _value;
      }
    }
  }
}
