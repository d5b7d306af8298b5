using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using EvbeDex.ZallaLio.Remoting;

namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Hosts the service's remoting objects for the web interface on tcp://127.0.0.1:17001/ and ipc://ZallaLio/.
    /// </summary>
    public static class RemoteManager
    {
        public static void Start()
        {
            Hashtable tcp = new Hashtable();
            tcp["name"] = "tcp";
            tcp["port"] = 17001;
            tcp["bindTo"] = "127.0.0.1";
            ChannelServices.RegisterChannel(new TcpChannel(tcp, new BinaryClientFormatterSinkProvider(), FullFormatter()), false);

            Hashtable ipc = new Hashtable();
            ipc["name"] = "ipc";
            ipc["portName"] = "ZallaLio";
            ChannelServices.RegisterChannel(new IpcChannel(ipc, new BinaryClientFormatterSinkProvider(), FullFormatter()), false);

            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Servers), "Servers", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemoteSpool), "Spool", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Mail), "Mail", WellKnownObjectMode.Singleton);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(FileReceiver), "FileReceiver", WellKnownObjectMode.Singleton);
        }

        /// <summary>
        /// Unregisters the ipc channel, which removes its socket ($TMPDIR/ZallaLio), so that the next start can bind it.
        /// </summary>
        public static void Stop()
        {
            IChannel ipc = ChannelServices.GetChannel("ipc");
            if (ipc != null)
                ChannelServices.UnregisterChannel(ipc);
        }

        private static BinaryServerFormatterSinkProvider FullFormatter()
        {
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Full;
            return provider;
        }
    }
}
