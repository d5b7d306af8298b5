// The mailing list code imports this namespace but uses none of its types; declaring it is
// all that is needed.
namespace EvbeDex.ZallaLio.RelayServer.MailPolicies { }
