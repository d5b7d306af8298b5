using System.Web.Hosting;

namespace EvbeDex.Web.Providers
{
    /// <summary>
    /// The application's virtual path provider, registered at its start. The site's pages,
    /// controls and skins are plain files, so every path goes to the provider before it (the
    /// file system).
    /// </summary>
    public class SmarterVirtualPathProvider : VirtualPathProvider
    {
    }
}
