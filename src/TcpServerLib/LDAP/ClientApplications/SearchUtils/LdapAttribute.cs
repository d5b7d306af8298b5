/*
 * One LDAP attribute encoded as a constructed sequence whose content is the name's bytes followed
 * by the value set's bytes.
 */
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	internal class LdapAttribute : BasicType
	{
		private Utf8String _name;
		private SetOfUtf8Strings _value;

		public LdapAttribute(Utf8String name, SetOfUtf8Strings value)
		{
			InitializeComponent(name, value);
		}

		public LdapAttribute(string name, string value)
		{
			// A single string value is wrapped into a one-element set.
			InitializeComponent(new Utf8String(name), new SetOfUtf8Strings(new Utf8String[] { new Utf8String(value) }));
		}

		private void InitializeComponent(Utf8String name, SetOfUtf8Strings value)
		{
			_name = name;
			_value = value;

			byte[] response = Bytes.Join(new byte[][] { _name.AllBytes, _value.AllBytes });
			BuildBasicType(response, DataType.SequenceOrSequenceOf, Encoding.Constructed);
		}

		public Utf8String Name
		{
			get { return _name; }
		}

		public SetOfUtf8Strings Value
		{
			get { return _value; }
		}

		public Utf8String GetValue(int index)
		{
			return _value[index];
		}
	}
}
