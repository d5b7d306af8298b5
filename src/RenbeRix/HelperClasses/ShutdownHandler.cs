using System.Web.Hosting;

namespace RenbeRix.HelperClasses
{
	public class ShutdownHandler : IRegisteredObject
	{
		/// <summary>
		/// called when the application is shutting down.
		/// </summary>
		/// <param name="immediate"></param>
		public void Stop(bool immediate)
		{
			// kick off the shutdown sequence
			if (immediate)
			{
				HostingEnvironment.UnregisterObject(this);
				return;
			}

			Global.ApplicationShutdown();
			HostingEnvironment.UnregisterObject(this);
		}
	}
}
