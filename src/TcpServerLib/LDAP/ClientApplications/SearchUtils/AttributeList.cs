/*
 * Parses a constructed BER element whose content is a run of complete UTF-8 string elements. Each
 * child is read in turn, and the children are exposed as an array that can be extended and
 * enumerated.
 */
using System;
using System.Collections;

using TcpServerLib.LDAP.BER;


namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
  internal class AttributeList : BasicType, IEnumerable
  {
    private Utf8String[] _attributes;


    public AttributeList (byte[] container, int index, bool includesTypeDefinition)
      : base (container, index, includesTypeDefinition)
    {
      // The first child starts after one identifier byte and the length bytes; for example, an
      // element at index 10 with a one-byte length has its first child at 12.
      int newIndex = index + 1 + DataLength.Bytes.Length;
      ArrayList attr = new ArrayList ();

      // The bound is the element's last byte. With 8 bytes in total at index 10, children are read
      // from 12 through 17, each consuming its whole AllBytes. Empty content yields an empty
      // array.
      while (newIndex <= index + AllBytes.Length - 1)
      {
        Utf8String utf8 = new Utf8String (container, newIndex, true);
        newIndex += utf8.AllBytes.Length;
        attr.Add (utf8);
      }

      _attributes = attr.ToArray (typeof (Utf8String)) as Utf8String[];
    }


    public void AddRange (Utf8String[] attributes)
    {
      // A new array is built, so an array obtained earlier from Attributes does not see the added
      // items.
      Utf8String[] newAttributes = new Utf8String[_attributes.Length + attributes.Length];
      System.Array.Copy (_attributes, 0, newAttributes, 0, _attributes.Length);
      System.Array.Copy (attributes, 0, newAttributes, _attributes.Length, attributes.Length);

      _attributes = newAttributes;
    }


    public Utf8String[] Attributes
    {
      get
      {
        return _attributes;
      }
    }


    public IEnumerator GetEnumerator()
    {
      return _attributes.GetEnumerator();
    }
  }
}
