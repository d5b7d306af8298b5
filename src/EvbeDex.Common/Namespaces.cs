// Namespaces of EvbeDex.Common that the parts import with a using directive but take no type
// from; declared here so that those directives resolve.
namespace EvbeDex.Common.Networking { }
namespace EvbeDex.Common.Events { }
namespace EvbeDex.Common.Data { }
namespace EvbeDex.Common.Security { }
namespace EvbeDex.Common.Diagnostics { }
namespace EvbeDex.Common.Diagnosing { }
namespace EvbeDex.Common.Delegates { }
namespace EvbeDex.Common.DNS { }
namespace EvbeDex.Common.Cryptography { }
namespace EvbeDex.Common.Collections.Generic { }
namespace EvbeDex.Common.Extensions.Strings { }
namespace EvbeDex.Common.EnumerableExtensions { }
namespace EvbeDex.Common.Server { }
namespace EvbeDex.Common.Types.Calendar { }
namespace EvbeDex.Common.SimpleLogging { }
namespace EvbeDex.Common.Utilities { }
