/*
 * Wraps a folder name so it displays as a global resource string.
 */
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
	public class ZallaLioFolder
	{
		private ZallaLioFolderName m_name;

		public ZallaLioFolder(ZallaLioFolderName name)
		{
			m_name = name;
		}

		public override string ToString()
		{
			// The lookup key is "@" followed by the name's string form.
			return EvbeDex.Common.ResourceManager.GetGlobalResourceString("@" + m_name);
		}
	}
}
