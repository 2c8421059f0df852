using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CyneVex.Helpers;
using Xunit;

namespace QXAutotrader.Tests.Orders
{
    public class EmailTests
    {
        [Fact]
        public void LogsAreMailedZippedAndAFailedMailIsResent()
        {
            string log = Path.Combine(Path.GetTempPath(), "h10-test.log");
            File.WriteAllText(log, "log line");
            using (var smtp = new SmtpListener())
            {
                var mail = new SendEmails { SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, ToEmail = "user@example.com" };
                mail.SendEmailTo("log files", "Sending current logs", true, new List<string> { log }, zipFile: true, 100000);
                Assert.Single(smtp.Messages);
                Assert.Contains("Subject: log files", smtp.Messages[0]);
                Assert.Contains("files.zip", smtp.Messages[0]);

                // A mail to a port nobody listens on is kept and sent again later.
                var closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                if (Directory.Exists(SendEmails.PendingEmailsFolder))
                    Directory.Delete(SendEmails.PendingEmailsFolder, true);
                new SendEmails { SmtpServer = "127.0.0.1", SmtpPort = closedPort, ToEmail = "user@example.com" }
                    .SendEmail("orders failed", "error", true, null, true);
                string[] pending = Directory.GetFiles(SendEmails.PendingEmailsFolder, "*.xml");
                Assert.Single(pending);
                mail.ResendFailedEmail(pending[0]);
                Assert.Equal(2, smtp.Messages.Count);
                Assert.Contains("Subject: orders failed", smtp.Messages[1]);
            }
        }
    }
}
