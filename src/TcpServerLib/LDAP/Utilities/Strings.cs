using System;
using System.Collections;
using System.Globalization;

namespace TcpServerLib.LDAP.Utilities
{
	/// <summary>
	/// String-related helper methods.
	/// </summary>
	internal class Strings
	{
		private Strings()
		{}

		/// <summary>
		/// Checks to see if the container string array contains all parts.
		/// </summary>
		/// <param name="container"></param>
		/// <param name="parts"></param>
		/// <param name="ignoreCase"></param>
		/// <returns>True if the container contains all the parts, false otherwise</returns>
		public static bool ContainerContainsParts(string[] container, string[] parts, bool ignoreCase , bool trim)
		{
			ArrayList matches = new ArrayList();
			foreach (string pItem in parts)
			{
				bool found = false;
				foreach (string cItem in container)
				{
					// Each part adds one entry: true if some container item equals it, false
					// otherwise. The result therefore depends on how Boolean.Evaluate treats an
					// array that is empty.
					if (trim == true && string.Compare(cItem.Trim() , pItem.Trim() , ignoreCase , CultureInfo.InvariantCulture) == 0)
						found = true;
					else if (string.Compare(cItem , pItem , ignoreCase , CultureInfo.InvariantCulture) == 0)
						found = true;
				}
				matches.Add(found);
			}

			return Boolean.Evaluate(Boolean.Operator.And , matches.ToArray(typeof(bool)) as bool[]);
		}
	}
}
