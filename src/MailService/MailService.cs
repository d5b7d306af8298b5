using System;
using System.ServiceProcess;
using System.Threading;
using EvbeDex.ZallaLio;
using Mono.Unix;
using Mono.Unix.Native;

namespace MailService
{
    /// <summary>
    /// The mail service: a Windows service where the service control manager starts it, else (a console, or
    /// under Mono) it runs in the foreground until Ctrl+C or SIGTERM. Touching MailServer runs its static
    /// constructor, which starts the store, the remoting objects and the servers.
    /// </summary>
    public class MailService : ServiceBase
    {
        public MailService()
        {
            ServiceName = "MailService";
        }

        public static void BeginRun()
        {
            if (Environment.UserInteractive || Type.GetType("Mono.Runtime") != null)
            {
                RunInConsole();
            }
            else
            {
                ServiceBase.Run(new MailService());
            }
        }

        protected override void OnStart(string[] args)
        {
            MailServer.DoNothing();
        }

        protected override void OnStop()
        {
            MailServer.Shutdown();
        }

        private static void RunInConsole()
        {
            MailServer.DoNothing();
            Console.WriteLine("MailService started; Ctrl+C or SIGTERM stops it.");
            UnixSignal.WaitAny(new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
            MailServer.Shutdown();
            RemoteManager.Stop();
        }
    }
}
