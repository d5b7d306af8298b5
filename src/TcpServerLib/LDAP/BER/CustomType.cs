namespace TcpServerLib.LDAP.BER
{
	/// <summary>
	/// Allows definition of custom types, regardless of Class value.
	/// </summary>
	internal class CustomType : BasicType
	{
		public CustomType(DataType type, BER.Encoding encoding, byte[] data)
		{
			BuildBasicType(data, type, encoding);
		}
	}
}
