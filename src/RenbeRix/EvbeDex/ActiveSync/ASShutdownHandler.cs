using System.Web.Hosting;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// handles iis shutdown.
    /// </summary>
    public class ASShutdownHandler : IRegisteredObject
    {
        //called when iis shuts down.

        /// <summary>
        /// Handles shutdowns
        /// </summary>
        /// <param name="immediate"></param>
        public void Stop(bool immediate)
        {
            // Unregisters first, then finishes every pending request and empties the folder cache
            // at once, whatever their age.
            HostingEnvironment.UnregisterObject(this);
            ActiveSyncHandler.Cleanup(true);
        }
    }
}
