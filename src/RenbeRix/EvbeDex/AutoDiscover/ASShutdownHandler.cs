/*
 * Unregisters itself from the hosting environment as soon as shutdown asks it to stop.
 */
using System.Web.Hosting;

namespace EvbeDex.AutoDiscover
{
    public class ASShutdownHandler : IRegisteredObject
    {
        public void Stop(bool immediate)
        {
            HostingEnvironment.UnregisterObject(this);
        }
    }
}
