// Namespaces of EvbeDex.HyperControls that the web interface imports with a using directive but
// takes no type from; declared here so that those directives resolve.
namespace EvbeDex.HyperControls.Menus { }
