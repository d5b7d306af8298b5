/*
 * Parses one attribute filter item from a search request: an attribute name plus either a
 * substrings sequence, no value, or a value with a match type given by the caller. Length is the
 * number of bytes consumed from index, so the caller can step to the next item. SupportedByServer
 * tells whether SupportedAttributes contains the name.
 */
using System;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.ClientApplications.Common;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	internal class SearchString
	{
		private Utf8String _name;
		private Utf8String _value;
		private Type _type;
		private int _length;
		private bool _supported;

		public SearchString(byte[] container, int index, bool includeTypeDefinition, bool isKeyValuePair)
		{
			int theIndex = index;

			_name = new Utf8String(container, theIndex, includeTypeDefinition);

			if (isKeyValuePair)
			{
				// The +1 skips the tag byte of the substrings sequence, leaving theIndex on its
				// length.
				theIndex = theIndex + _name.AllBytes.Length + 1;
				DataLength length = new DataLength(container, theIndex);
				// sequenceEnd covers the whole sequence. With one length byte of value 12 at
				// theIndex 10, it is 23.
				int sequenceEnd = theIndex + length.Bytes.Length + length.Value;
				theIndex = theIndex + length.Bytes.Length;

				byte mapping = container[theIndex++];
				// The low five bits select prefix, middle or suffix. Any other value leaves _type
				// at its default, LeadingSubstring.
				SubstringFilterMap substringMapping = (SubstringFilterMap)(mapping & 0x1F);
				switch (substringMapping)
				{
					case SubstringFilterMap.Prefix:
						_type = Type.LeadingSubstring;
						break;

					case SubstringFilterMap.AnyMiddle:
						_type = Type.AnySubstring;
						break;

					case SubstringFilterMap.Suffix:
						_type = Type.TrailingSubstring;
						break;
				}

				_value = new Utf8String(container, theIndex, false);
				// Only the first substring is kept; any further substrings in the sequence are passed over.
				theIndex = sequenceEnd;
			}
			else
			{
				// Here no value follows: one byte after the name is counted as consumed and the
				// value is left empty.
				theIndex = theIndex + _name.AllBytes.Length + 1;

				_value = new Utf8String("");
			}
			_length = theIndex - index;

			if (SupportedAttributes.Contain(_name.Value))
				_supported = true;
		}

		public SearchString(byte[] container, int index, Type type)
		{
			int theIndex = index;

			_name = new Utf8String(container, theIndex, true);
			// The +1 skips the value's tag byte, which is why the value is then read without a
			// type definition.
			theIndex = theIndex + _name.AllBytes.Length + 1;

			_type = type;
			_value = new Utf8String(container, theIndex, false);
			theIndex = theIndex + _value.AllBytes.Length;

			_length = theIndex - index;

			if (SupportedAttributes.Contain(_name.Value))
				_supported = true;
		}



		public Utf8String Name
		{
			get { return _name; }
		}

		public Utf8String Value
		{
			get { return _value; }
		}

		public Type TargetType
		{
			get { return _type; }
		}

		public int Length
		{
			get { return _length; }
		}

		public bool SupportedByServer
		{
			get { return _supported; }
		}

		/// <summary>
		/// ExactMatch can only be set through the second constructor.
		/// </summary>
		public enum Type : int { LeadingSubstring = 0, AnySubstring, TrailingSubstring, ExactMatch }
	}
}
