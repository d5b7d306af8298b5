/*
 * Encodes a BER SET or SET OF element from Utf8String values, using their encoded bytes joined in
 * the given order as its content, and keeps the values for enumeration and indexed access.
 */
using System.Collections;
using System.Text;

namespace TcpServerLib.LDAP.BER
{
    class SetOfUtf8Strings : BasicType, IEnumerable
    {
        private Utf8String[] _values;
        public SetOfUtf8Strings(params Utf8String[] strings)
        {
            _values = strings;
            // Starts null and is passed as the first part to Join; with no strings, null reaches
            // BuildBasicType unchanged.
            byte[] allBytes = null;
            foreach (var utf8String in _values)
            {
                allBytes = Utilities.Bytes.Join(allBytes, utf8String.AllBytes);
            }
            BuildBasicType(allBytes, DataType.SetOrSetOf, Encoding.Constructed);
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        #endregion

        public Utf8String this[int index]
        {
            get { return _values[index]; }
        }
    }
}
