/*
 * Runs a one-shot HTTPS server on a loopback port for the update-check tests. The constructor
 * loads the embedded certificate, writes it as PEM into the Mono user trust folder, starts a
 * TcpListener on a free port, and hands a single connection to a background task. That task
 * completes the TLS handshake, reads the request headers up to the blank line, and replies with
 * the caller's XML built from the port before closing. Dispose stops the listener and deletes the
 * trust file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace CyneVex.Tests
{
    /// <summary>
    /// An HTTPS update server on 127.0.0.1 that answers one request with the XML made for its
    /// port. Its certificate (for IP 127.0.0.1 only, not a CA, password "x") is trusted while it
    /// runs by a copy in Mono's user trust folder under its subject hash, removed at Dispose.
    /// </summary>
    internal sealed class TlsUpdateServer : IDisposable
    {
        /// <summary>
        /// Base64 PKCS#12 bundle holding the server certificate and its key. The constructor opens
        /// it with the password.
        /// </summary>
        private const string Pfx =
            "MIIJcQIBAzCCCTcGCSqGSIb3DQEHAaCCCSgEggkkMIIJIDCCA9cGCSqGSIb3DQEHBqCCA8gwggPEAgEAMIIDvQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIiUAoAiN+DvgCAggAgIIDkLgD6EVOV5m44JWAjHVTusnrRN1wCiZoiWf85qYECWBd2yaQbRkbwyWG" +
            "C22Z4iDArcne2JLjLTJGVYXeqBiYKEjDAcrkr0o0I22wBZsDxlgoyrRU7rh4lrMXJnY/mt+5cZQ0CHv5Zfa5BV5vTtlDgpqfd+l1" +
            "nCDm1wGazMXumy4iOo+po385C3C/qbk1bC3p+4On/bBnDblCcuDui+dMBQ90WdumrNBRIqLms4cDFdF//M8vO5Z/ATFvVsDFQwgU" +
            "bFgKzkpYtnpkO6T4Hk6RIfdEP9jVOEKvHENNVG74tqRBCzSpBV1FQuOlB7fj0aD/guBmjiBnSHd9AtQwBv2JEP4nyxoUieLAhwin" +
            "lZEWaTOr6aUebGuQctkZaKyzIT3nJAYXzYT4ycdWC/lYYk3Rl2+mP5Oo3jmDhRkCaETaBqkkkcVtugtRVQetVF/+LbbmGQjNT+Lr" +
            "2EWYGy+3HbrFPeiQZnF3ZgPe2poVGW5GTvvwhB3T9ToerptS0VgiS/K8aXfNPW77+3p1MWz6UltuWPbbc6RWXH484O62PtvP/4Pl" +
            "186wMfy44KdjKKE9e5+AMRlDpCDwyILCeecVbISlqs7i2dk6pTPUK5KEcdu5Ex9jfsGIgJC3W5/ffpRSrMZ52gDQEqn/s1i6g6+m" +
            "7G86rnocEcDaTjtpVn1TS7vk9WmUbYbLag0JCurjgOBjwSPQjwa7VUAv2NF49nY3afVg2zZylJZ+zxs5L/DI8XX0xSPok4SWE+PA" +
            "RbultGQA5ALcy0yS4EGydSRNoTgJ8YNsy6VJIh9Tt8KLLMuHRzG+DPTgJ2heDcahl+YZHt0thVyE6yFhsbTjfUa9+h4IfZJ7bWva" +
            "x7pU485wfksUadB/GIIMdmt2oTFlBFewpLqptQy0QxkiSYXCFbZTDsN3QkLzLrDcXYsKV1Dj5MVpGpJU8vDF/wYaFRwb6E+l/4vR" +
            "8yMWBi5fbHRX6MAUh5y0WZwbkIfPRLNsDK/KzPxuIiDW61lA6cuLncjnt3Pm4Tq54vLutL5winGigy8Zgc0Ls5qKCi+30QjahJcQ" +
            "1jMBFWFOpq4AdOm8lqdrVnFpaH/TcGJYiXPdoYQdAkDpP89JBJBE9M0CtScWWqYX6H81cPRrts7ZLGNsWOwyy85TUra9IE/33mwU" +
            "ePYivbgwW+XYZMsx0GgXe6GstaL4AODeJM+pnGfx9nxgucnW8Say1VieUd6KUTCCBUEGCSqGSIb3DQEHAaCCBTIEggUuMIIFKjCC" +
            "BSYGCyqGSIb3DQEMCgECoIIE7jCCBOowHAYKKoZIhvcNAQwBAzAOBAiVdiBcKl31IQICCAAEggTIX5DlV7BSIzNBZppDi/OrbLcf" +
            "CiCe4cRkCgJdWrb0E7JWA7BmYhHCkWfZRsIpm7FbF73Pb8XQBFLaPGVP7hC9d8kyZcL8bXdxm0KzuKE5ZGALhdx3vuZzd+pMl1D4" +
            "2AKuZ4kxpE/lVDrinOKKWGCRnQYw7cEhzl+XFLo6XYzY9ArJtbRfHIptU0H3Cs0nCjt8B7TzC60Ueg9HjZyZU6zEiyBLkfN6wkbK" +
            "4M2GotqjQ0qIA8McoBxeto4XYRIpQRXGWcOG+WQBXkgaCfNlN0wPrHvlw4D/HTWp1l2zvYydh3KCkEOSuNcI3FQjTn8phw+dAezy" +
            "RbeieBZtcNgFt5+vuZruZYH6ZQTotNtikdOAcpBuJ6AWW7DoJ0JrJfzqDSpaftW+gcF0vgU1XhGpGCZF91oxdXnw6565eiVH0GWw" +
            "h93HTf1FGUEhw3kMgkv23AXDqfTPLJ/GYRztUDFthGJCj7p2H9/WeLhTfAJX+E3xq3MLgVPiJRdrALObYZe5B52dVea0jD19ueTL" +
            "8pjUbkdd1QHQkWrzQRRsach93Cn+2IRlZJAC2Fctlq93+DlKev/8YTLMWe05vIi+2mn8kfYmpItF5yrF6YAxhcRn/L5Dov07hwti" +
            "7zQyotr/3tWLkf/kuftmBnKYsqGGQ8xauchYXqNTXJiMU5nt1YtIRsXBzgFgA0zq8jf+WcWJQiXmqQOTTkrBtwxLYqm0sIGv/vve" +
            "BiSVk2uLeN+b+DCZ81pTu7UNPOqw+DA5OCMbbrhghSwkLJ8J5walEieLboLxUgde02Nd6Ie1WlIAyxgGr/QB3Eo9JlW99DOUm4N6" +
            "6YaU9jN5ejvl4I1AU1yi84Kmwd1cYs3sTCal0WJe+4cUXoFN17XpHXL47bQDu5eZwLK1yfMZMlg8cN6rYxUF9jVSP0K5MG4Z6Sia" +
            "BKIlAl5moUFUDECJYGy3NxHzyYmwI7I6ey2llIQM17X11QCu/YoOSQXlbSy+WYLFTEgP35x63AX9oN7CBAyOxv6ghy7A60//SIX8" +
            "pPwIoKbneJVbkgAukytoRTIohLxktseqXoaPhk5rDuEpxbM3vDS5bPqZHH936RlwC66mOny3goUs3TO7yICi0eN3qaTxjOgxAIVz" +
            "Fu5lAnUnMUOvUO18yRHBW1Qu2a6dKXuZelpxt6DogHvF1Ytt1nsZGBL78is2vd5xH6FSOOKqHkwAvT8THpOhqVDv5JTw2D8sYTKO" +
            "lXSNxjUkIraIkUkI7dd5YA9ASBWSvd387VWjzsg7iprFglVm539ufRUJbCdSK4P8gXDQqyQIpdjm03foN564BbsDb+OaqPBc9NuP" +
            "Y4FWpFUwjiG5whWVovXwHBqGABVYigFur08LtlopVABb5k/e8l0FpyneybYK/nTjwtiPGxDPehw4gcZkdJarK3AqhJoo8cJ3zNDN" +
            "BlakJsVhQtDOmnqaxvRVe+bm7s0mlpRNVmsmTRCXfwifLMHyfoE06TEkYC4bjxO7JM0b1xFG6y32NhesQ+NBF0Kc+yNn420t+ZCE" +
            "c/ck7hayEJC8owPi5TSaODnnxaYWp0G7l+RZ3fOL5VyJEUxMnKCeutlTCVK6bSuFIPOOsKS56tVjTlSGu6TxH/9SXbUnsAhcWjsJ" +
            "u4ujqIsnMSUwIwYJKoZIhvcNAQkVMRYEFMMOrIyvo4hWOgEObEU0eEEn4Y7sMDEwITAJBgUrDgMCGgUABBRbuyFiy0lOH2/PAu9G" +
            "fZtXOsFh0gQIpU7rz87m1c4CAggA";

        /// <summary>
        /// Port 0 asks the OS for a free port, and Port reads the chosen one back after Start.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Dispose deletes this same path, so the trust lasts only while the server exists.
        /// </summary>
        private readonly string trusted = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust", "88d0bdcb.0");

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// The callback receives the listening port, so the reply can point back at this server.
        /// </summary>
        public TlsUpdateServer(Func<int, string> xml)
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(Pfx), "x");
            Directory.CreateDirectory(Path.GetDirectoryName(trusted));
            // Only the DER certificate is wrapped as PEM; the private key is not written.
            File.WriteAllText(trusted, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            // Starting before Task.Run makes Port readable as soon as the constructor returns, and
            // a client that connects before AcceptTcpClient runs waits in the listener's backlog.
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var tls = new SslStream(client.GetStream()))
                {
                    // Server-side handshake with the loaded certificate. No client certificate is
                    // requested.
                    tls.AuthenticateAsServer(certificate);
                    var reader = new StreamReader(tls);
                    // Skips the request line and headers up to the empty line. A null from a
                    // closed stream also ends the loop, and any request body is left unread.
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    byte[] body = Encoding.UTF8.GetBytes(xml(Port));
                    // Content-Length is the UTF-8 byte count, not the character count. Connection:
                    // close tells the client that the response ends when the using blocks close
                    // the stream.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    tls.Write(head, 0, head.Length);
                    tls.Write(body, 0, body.Length);
                }
            });
        }

        public void Dispose()
        {
            // Stops accepting connections. The trust file is removed whether or not a request
            // arrived.
            listener.Stop();
            File.Delete(trusted);
        }
    }
}
