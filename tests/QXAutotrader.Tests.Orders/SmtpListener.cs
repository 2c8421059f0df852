/*
 * Runs a minimal SMTP exchange on a loopback port chosen by the OS. A background thread serves one
 * client at a time and keeps the body of each DATA command in Messages. Tests read Port to
 * configure a sender and Messages to check what arrived, and Dispose stops the listener, which
 * ends that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace QXAutotrader.Tests.Orders
{
    /// <summary>
    /// A tiny SMTP server on 127.0.0.1 that keeps the DATA of every message it receives.
    /// </summary>
    public sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which Port reads once Start has run in the
        /// constructor.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Messages = new List<string>();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public SmtpListener()
        {
            listener.Start();
            new Thread(() =>
            {
                // Stopping the listener makes AcceptTcpClient throw. The empty catch below then
                // ends the thread without an error.
                try
                {
                    while (true)
                    {
                        // Connections are handled one after another. Each gets the 220 greeting
                        // and then one reply per line read.
                        using (var client = listener.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            var reader = new StreamReader(stream, Encoding.ASCII);
                            var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                            writer.WriteLine("220 localhost");
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                string cmd = line.ToUpperInvariant();
                                if (cmd.StartsWith("DATA"))
                                {
                                    writer.WriteLine("354 go");
                                    var data = new StringBuilder();
                                    // Every line up to a lone "." belongs to the message. A closed
                                    // connection also ends it, and whatever was read is stored.
                                    while ((line = reader.ReadLine()) != null && line != ".")
                                        data.AppendLine(line);
                                    // Locked because the test thread reads Messages while this
                                    // thread adds to it.
                                    lock (Messages) Messages.Add(data.ToString());
                                    writer.WriteLine("250 ok");
                                }
                                else if (cmd.StartsWith("QUIT"))
                                {
                                    writer.WriteLine("221 bye");
                                    break;
                                }
                                else
                                    writer.WriteLine("250 ok");
                            }
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Stop();
    }
}
