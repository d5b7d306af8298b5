using System.Collections.Generic;
using System.IO;
using EvbeDex.ZallaLio.SmtpClient;
using Xunit;

namespace ZallaLio.Tests.Relay
{
    public class MessageDeliveryTests
    {
        [Fact]
        public void GatewayDeliveryRecordsEachRecipientsAnswer()
        {
            string messagePath = Path.GetTempFileName();
            File.WriteAllText(messagePath, "Subject: hi\r\n\r\nhello\r\n");
            try
            {
                // Accepts every recipient but nobody@, takes the message and answers 250.
                bool inData = false;
                using (ScriptedServer server = new ScriptedServer("220 test ready", line =>
                {
                    string upper = line.ToUpperInvariant();
                    if (inData)
                    {
                        inData = line != ".";
                        return inData ? "" : "250 queued";
                    }
                    if (upper == "DATA")
                    {
                        inData = true;
                        return "354 go ahead";
                    }
                    if (upper.StartsWith("RCPT") && line.Contains("nobody@"))
                        return "550 no such user";
                    return upper == "QUIT" ? "221 bye" : "250 ok";
                }))
                {
                    MessageDelivery delivery = new MessageDelivery();
                    delivery.clientSession.lookupDelegate = endPoint => "client.test";
                    delivery.SetGatewayAddress("127.0.0.1:" + server.Port, false, "", "");
                    Recipient good = new Recipient("someone@remote.test");
                    Recipient bad = new Recipient("nobody@remote.test");

                    delivery.SendFile("sender@local.test", new List<Recipient> { good, bad }, messagePath, (int)new FileInfo(messagePath).Length);

                    Assert.True(good.result.finished);
                    Assert.True(good.result.succeeded);
                    Assert.True(bad.result.finished);
                    Assert.False(bad.result.succeeded);
                    Assert.Equal(550, bad.result.errorCode);
                    Assert.Contains(server.Received, l => l.StartsWith("MAIL FROM:<sender@local.test>"));
                    Assert.Contains("hello", server.Received);
                }
            }
            finally
            {
                File.Delete(messagePath);
            }
        }

        [Fact]
        public void TextWithLineFeedEndingsIsSentLineByLine()
        {
            bool inData = false;
            using (ScriptedServer server = new ScriptedServer("220 test ready", line =>
            {
                if (inData)
                {
                    inData = line != ".";
                    return inData ? "" : "250 queued";
                }
                inData = line.ToUpperInvariant() == "DATA";
                return inData ? "354 go ahead" : line.ToUpperInvariant() == "QUIT" ? "221 bye" : "250 ok";
            }))
            {
                SmtpClientSession session = new SmtpClientSession { targetPort = server.Port, lookupDelegate = endPoint => "client.test" };
                Recipient recipient = new Recipient("someone@remote.test");
                string text = "Subject: hi\n\nhello\nsecond line\n";

                session.SendText("sender@local.test", new List<Recipient> { recipient }, "127.0.0.1", "", false, "", "", ref text);

                Assert.True(recipient.result.succeeded);
                Assert.Contains("Subject: hi", server.Received);
                Assert.Contains("hello", server.Received);
                Assert.Contains("second line", server.Received);
            }
        }
    }
}
