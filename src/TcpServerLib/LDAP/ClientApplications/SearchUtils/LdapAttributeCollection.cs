/*
 * Collects LdapAttribute items in insertion order and encodes them as one universal constructed
 * sequence.
 */
using System;
using System.Collections;

using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;


namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
  internal class LdapAttributeCollection
  {
    private ArrayList _attributes;


    public LdapAttributeCollection ()
    {
      _attributes = new ArrayList ();
    }


    public void Add (LdapAttribute attribute)
    {
      _attributes.Add (attribute);
    }


    public void AddRange (LdapAttribute[] attributes)
    {
      foreach (LdapAttribute attribute in attributes)
        _attributes.Add (attribute);
    }


    public byte[] GetBytes ()
    {
      byte[] bytes = null;

      foreach (LdapAttribute attr in _attributes)
        bytes = Bytes.Join (bytes, attr.AllBytes);

      // An empty collection encodes to zero bytes, with no sequence identifier or length at all.
      if (bytes == null)
        return new byte[0];

      DataLength dl = new DataLength (bytes.Length);
      Identifier id = new Identifier (Class.Universal, Encoding.Constructed, DataType.SequenceOrSequenceOf);
      // The output is the sequence identifier byte, then the length of the joined attribute bytes,
      // then the attributes themselves.
      bytes = Bytes.Join (new byte[]{id.Byte}, dl.Bytes, bytes);

      return bytes;
    }
  }
}
