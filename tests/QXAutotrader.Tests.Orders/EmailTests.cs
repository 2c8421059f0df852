/*
 * Checks that a mail whose SMTP server cannot be reached is saved as an XML file under
 * SendEmails.PendingEmailsFolder, and that ResendFailedEmail later delivers that file through a
 * working server, here an SmtpListener.
 */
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
        public void AMailThatCannotBeSentIsKeptAndResent()
        {
            using (var smtp = new SmtpListener())
            {
                var mail = new SendEmails { SmtpServer = "127.0.0.1", SmtpPort = smtp.Port, ToEmail = "user@example.com" };
                // Binding to port 0 lets the OS pick a free port. Stopping the listener right away
                // leaves a port with nothing listening, so the send below cannot connect.
                var closed = new TcpListener(IPAddress.Loopback, 0);
                closed.Start();
                int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
                closed.Stop();
                // Clearing the folder first means the single-file assertion counts only this
                // test's mail.
                if (Directory.Exists(SendEmails.PendingEmailsFolder))
                    Directory.Delete(SendEmails.PendingEmailsFolder, true);
                new SendEmails { SmtpServer = "127.0.0.1", SmtpPort = closedPort, ToEmail = "user@example.com" }
                    .SendEmail("orders failed", "error", true, null, true);
                string[] pending = Directory.GetFiles(SendEmails.PendingEmailsFolder, "*.xml");
                Assert.Single(pending);
                mail.ResendFailedEmail(pending[0]);
                Assert.Contains("Subject: orders failed", Assert.Single(smtp.Messages));
            }
        }
    }
}
