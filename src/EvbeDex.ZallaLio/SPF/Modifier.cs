using System.Net.Sockets;
using EvbeDex.Libraries.DNS;

namespace EvbeDex.ZallaLio.SPF
{
	#region Redirect Modifier
    /// <summary>
    /// holds the redirect= and exp= modifiers
    /// </summary>
    public class Modifier
    {
        public string redirect = "";

        public string exp = "";
    }
	#endregion
}
