// Stands in for an Exchange server's web service (EWS): starts the endpoint until the process is stopped.
using System;
using System.Threading;

namespace EwsEndpoint
{
    public static class Program
    {
        // EwsEndpoint.exe <mailbox folder> <user> <password> [http://127.0.0.1:80/EWS/]
        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: EwsEndpoint.exe <mailbox folder> <user> <password> [prefix]");
                Environment.Exit(2);
            }
            Endpoint endpoint = new Endpoint(args[0], args[1], args[2], args.Length > 3 ? args[3] : "http://127.0.0.1:80/EWS/");
            endpoint.Start();
            Console.WriteLine("EWS endpoint on " + endpoint.Prefix + " serving " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
