// Namespaces that the SharePoint list sync imports with a using directive but takes no type from;
// declared here so that those directives resolve.
namespace ZallaLio.Config.Shell { }
namespace ZallaLio.Config.Extensibility { }
namespace ZallaLio.Config.Folders.Appointments { }
namespace ZallaLio.Config.Mail { }
namespace ZallaLio.Config.Interface { }
namespace ZallaLio.Config.Directory { }
namespace ZallaLio.Config.StsSync { }
namespace ZallaLio.Config.Tasks { }
namespace ZallaLio.DataClasses { }
namespace ZallaLio.Remoting { }
namespace ZallaLio.RemoteInterface.Configuration { }
namespace ZallaLio.RemoteInterface.Folders { }
namespace ZallaLio.FileManager { }
namespace ZallaLio.Components { }
namespace EvbeDex.Common.Extensions { }
