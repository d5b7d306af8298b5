/*
 * Reuses all of the 12.1 header parsing and output, but reports protocol version 14.
 */
using System.Web;

namespace EvbeDex.ActiveSync
{
    public class VersionHandler14_0 : VersionHandler12_1
    {
        #region Public Methods

        public override ProtocolVersion GetVersion()
        {
            return ProtocolVersion.Version14;
        }

        #endregion
    }
}
