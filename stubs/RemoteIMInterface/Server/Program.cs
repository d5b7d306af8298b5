// The instant-messaging server replacement's start: `mono stubs/RemoteIMInterface/Server/bin/Debug/RemoteIMServer.exe`
// hosts one InstantMessenger on tcp://127.0.0.1:17002/InstantMessenger, where RemoteIM (src/EvbeDex.ZalsaNix.Remoting) connects.
// It runs until it is stopped (Ctrl+C or SIGTERM); what it holds is gone then.

using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;

namespace RemoteIMInterface
{
	public static class Program
	{
		public static void Main()
		{
			Hashtable properties = new Hashtable { { "port", 17002 }, { "bindTo", "127.0.0.1" } };
			ChannelServices.RegisterChannel(new TcpServerChannel(properties, null), false);
			RemotingServices.Marshal(new InstantMessenger(), "InstantMessenger");
			Console.WriteLine("Instant messaging server on tcp://127.0.0.1:17002/InstantMessenger");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
