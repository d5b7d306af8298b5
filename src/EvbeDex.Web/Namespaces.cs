// Namespaces of EvbeDex.Web that the web interface imports with a using directive but takes no
// type from; declared here so that those directives resolve.
namespace EvbeDex.Web.Authentication { }
namespace EvbeDex.Web.BrowsableWindows { }
namespace EvbeDex.Web.ClientHelper { }
namespace EvbeDex.Web.Controls.Configuration { }
namespace EvbeDex.Web.Graphics { }
namespace EvbeDex.Web.HelperClasses { }
namespace EvbeDex.Web.Interop.Monitoring { }
namespace EvbeDex.Web.NetEnvironment { }
namespace EvbeDex.Web.PageCollection { }
namespace EvbeDex.Web.Rendering { }
namespace EvbeDex.Web.Security { }
namespace EvbeDex.Web.UI.Utilities { }
namespace EvbeDex.Web.Utilities { }
namespace EvbeDex.Web.Utility { }
namespace EvbeDex.Web.WebControlHelpers { }
namespace EvbeDex.Web.WebControls.Configuration { }
namespace EvbeDex.Web.WebControls.Controls { }
namespace EvbeDex.Web.WebHandlers { }
namespace EvbeDex.Web.WebServices.ExtJS { }
namespace EvbeDex.Web.XmlOverrides { }
