using System;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Members the system administration pages call: temporary sender blocking.
	/// </summary>
	public partial interface IMail
	{
		TemporarySenderBlockingData GetTemporarySenderBlocking(string sessionStr);
		void SetTemporarySenderBlocking(string sessionStr, TemporarySenderBlockingData blocking);
	}
}
