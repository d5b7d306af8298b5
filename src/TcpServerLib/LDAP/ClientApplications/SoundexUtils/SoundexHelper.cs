/*
 * Treats two strings as similar when the external Soundex utility gives them codes that are equal,
 * compared without regard to case under the invariant culture.
 */
using System;
using ca.lorrevel.elsavex.utility;
using System.Globalization;

namespace TcpServerLib.LDAP.ClientApplications.SoundexUtils
{
	internal class SoundexHelper
	{
		public SoundexHelper()
		{
		}

		public bool AreSimilar(string str1, string str2)
		{
			string soundexCode1 = ca.lorrevel.elsavex.utility.Soundex.ToSoundexCode(str1);
			string soundexCode2 = ca.lorrevel.elsavex.utility.Soundex.ToSoundexCode(str2);

			if (String.Compare(soundexCode1, soundexCode2, true, CultureInfo.InvariantCulture) == 0)
				return true;

			return false;
		}
	}
}
