using System.IO;
using EvbeDex.ZallaLio.POP3Client;
using Xunit;

namespace ZallaLio.Tests.Relay
{
    public class Pop3ClientTests
    {
        private static string Answer(string command)
        {
            if (command == "UIDL")
                return "+OK\r\n1 uid-a\r\n2 uid-b\r\n.";
            if (command.StartsWith("RETR 1"))
                return "+OK\r\nSubject: one\r\n\r\n..leading dot\r\n.";
            if (command.StartsWith("RETR 2"))
                return "+OK\r\nSubject: two\r\n\r\nbody\r\n.";
            if (command == "QUIT")
                return "+OK bye";
            return command.StartsWith("PASS") && !command.EndsWith("secret") ? "-ERR bad password" : "+OK";
        }

        [Fact]
        public void DownloadsAndDeletesEachMessage()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                using (ScriptedServer server = new ScriptedServer("+OK ready", Answer))
                {
                    POP3Client client = new POP3Client(new POP3ClientAccountSettings("127.0.0.1", server.Port, "bob", "secret"), folder);
                    int downloaded = 0;
                    client.MessageDownloaded += (s, e) => downloaded++;
                    client.DoPOPRetrieval();

                    Assert.True(client.Success);
                    Assert.Equal(2, downloaded);
                    Assert.Contains("DELE 1", server.Received);
                    Assert.Contains("DELE 2", server.Received);
                }
                string[] files = Directory.GetFiles(folder, "*.eml");
                Assert.Equal(2, files.Length);
                Assert.Contains(files, f => File.ReadAllText(f).Contains("\r\n.leading dot\r\n"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LeftOnServerIsNotDownloadedTwice()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                string uidlPath = Path.Combine(folder, "pop.dat");
                File.WriteAllText(uidlPath, "uid-a\r\n");
                POP3ClientAccountSettings settings = new POP3ClientAccountSettings("127.0.0.1", 0, "bob", "secret");
                settings.leaveMailOnServer = true;
                settings.uidlPath = uidlPath;

                using (ScriptedServer server = new ScriptedServer("+OK ready", Answer))
                {
                    settings.serverPort = server.Port;
                    POP3Client client = new POP3Client(settings, folder);
                    client.DoPOPRetrieval();

                    Assert.True(client.Success);
                    Assert.DoesNotContain("RETR 1", server.Received);
                    Assert.Contains("RETR 2", server.Received);
                    Assert.DoesNotContain(server.Received, l => l.StartsWith("DELE"));
                }
                Assert.Single(Directory.GetFiles(folder, "*.eml"));
                Assert.Equal(new[] { "uid-a", "uid-b" }, File.ReadAllLines(uidlPath));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WrongPasswordFailsLogin()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                using (ScriptedServer server = new ScriptedServer("+OK ready", Answer))
                {
                    POP3Client client = new POP3Client(new POP3ClientAccountSettings("127.0.0.1", server.Port, "bob", "wrong"), folder);
                    client.DoPOPRetrieval();

                    Assert.False(client.Success);
                    Assert.Equal(PopSessionCompletionStatus.LoginFailed, client.CompletionStatus);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
