using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EvbeDex.ZallaLio.Remoting;
using Xunit;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.Exceptions;

namespace ZallaLio.Tests.Remoting
{
    public class SessionTimeOutExceptionTests
    {
        [Fact]
        public void CrossesTheRemotingBoundaryAsItself()
        {
            // Remoting sends an exception thrown by the service to the web interface serialized;
            // the web interface catches it by type to send the user back to the login.
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, new SessionTimeOutException());
            stream.Position = 0;

            Assert.IsType<SessionTimeOutException>(new BinaryFormatter().Deserialize(stream));
        }
    }
}
