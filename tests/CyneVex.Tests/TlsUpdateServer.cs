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
    /// port. Its certificate (for IP 127.0.0.1, password "x") is trusted while it runs by a copy
    /// in Mono's user trust folder under its subject hash, removed again at Dispose.
    /// </summary>
    internal sealed class TlsUpdateServer : IDisposable
    {
        private const string Pfx =
            "MIIJWQIBAzCCCR8GCSqGSIb3DQEHAaCCCRAEggkMMIIJCDCCA78GCSqGSIb3DQEHBqCCA7AwggOsAgEAMIIDpQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIFkad7XEx4x0CAggAgIIDePAdcVRm6AZhRHjqKikfz3yZwoYpif8X2+tVMn7EABzmZFO5/pO2Vfv1" +
            "j/CZQF3ff4fRRYn0suP1TvH3yunrQ3JHiWLWHHVsDJ4kn0Lf76f2dXqFFPmwxetjZke07k1kcGiRU4LdWOGVMI3OxYqkRXs4a2jT" +
            "W3VEYDI5YqoAhuQYcv0mzgjs7v5lPz2ut41mq0jc7B9ZSUd53d282HaAwFmWF9yzjBPDHzu3eCispLUfxFlHXNiAzZ9pu0BmNMbH" +
            "tjclA6npj8D2sBCr+1zACPwwu9pJcM173y6mkf64DZjC3otWohUCg7cHQ7iQkB3mcQGPAUlEmORk3qiGFSjj4BD7AuEGlbICuc10" +
            "0Vj2yYdT4BF1CSbFflAJXwJQA8chigkOrMO+sHdL1s/cKIThaqz/IxhuSvAyqiwoU4y1TTY6d94Dy7/bre6lhWvs15eRrzQx9CjL" +
            "dQfR6mxGK+ak55Tf6CfE8pBBiYRK5NMTRKEFVgUXNJsGwW+DXRixaVGQxDEWxE77zpXvKbQCtNDDDCC+H/W1iHkQ1wVaPSCP9F7o" +
            "nyW5JDSKN5WXc6lPAVhjzqEc4RE8LiVwo7rP4WwGC8/ml1oTB/jMixsTYp4HYdgi8OPj2NNvSTf91FMSkjKnXFMW6JEKoIiFOp1l" +
            "vuN95b4ZpxPsCMlKcPM/ZGKd2uPZuunW3zV41Ajt+powZdind2+RBCjSqRK5vC3k0zniiyioV4E+hUmq3DeF5A3/xmktZN3x5Uyh" +
            "4EbGUKSTJmVrnb6xySfQx+UKIYVczHXIigxapJhPtdnn0eDtgx8Oa312Ssd0F4wpkuGurabczMPECv3ecIhwbieKisJ2c0r5zSv3" +
            "+LAZEb7RoJqUqfJLAydui1Q+IkxM0mNam4I7hPLpnCNSrXJnTzj4EtCJTjpls2dwHI1muthhpTI2iWVRMQT227ZLTqZC+GbE1K16" +
            "ZvAhrk67KX7Zr1vBQWky70uzIlpeH3m3WYhFvnjTL3PV+hY0Xoi98jSGxxHJeKNZUfWp/EygfQ2AqC2gcJjbm30p3Trqg7wyb6+f" +
            "9ag+Yzc9DZcwCJ6NHbM+ajbxOqCoBt5IJU6kj1QdGxhU6JPpyQJVNtZn/+y0K6usR3qFZHObaqH/ry+imL1zuUuPuXsV2dpHnQSe" +
            "lULykEtwYolsxO5y/q/XDTV5Yr0UkTCCBUEGCSqGSIb3DQEHAaCCBTIEggUuMIIFKjCCBSYGCyqGSIb3DQEMCgECoIIE7jCCBOow" +
            "HAYKKoZIhvcNAQwBAzAOBAgqG4G1ofGb6QICCAAEggTIY93sIEKLvi7/8kB1yayapFGM1TrQA3cGKvgpmv+46J8FR3vwS3CimZvE" +
            "JxjtJpNKdsdVeEy26IpmHSCBsPkM2LWa53p4GaVZOp6/7LmHtRxATdK2+fTrg26M9ikitU+q/UrNWo8e5l5YvOXw4arqlPmLhBOw" +
            "sEIiJAwUCqbqJ7Fyfm0VvrKbNPC/5gcgTalbgxXtm5XSAhGtdgnnM6Mm0iA8P7ypS3qvqkYgnJtCtnxKHXAu+Tj19DDabxuYpbVT" +
            "OaIZ8WLBPOM3GUA1I6gLrczsahvBXKQdRE45/6hekEcjAtqNpUmUY8LBN68VNIqRP7QPTMXPh5KBn39owVCQ0DNuWij5uqndM7oJ" +
            "4m0dfzi3EtwJSUQ9D4i3PQN2fQiJRPUfUyfZK+IKl+tAYvmxJbQPLK3ICCTf2nh3QKSavafWplKn8r/r3EhC7DZPaSWsBUrNHZrr" +
            "IEDEAeV/JCxHvD9QItPbqhXrnBbhVG4Ch2cSUXPawpeUdlMh9jOOLbRTf1jIQsQ3/SBDM8YApG/nEX+3JIDc+jea1QhRZIMn9Kng" +
            "M8l+36EvlYCQkNKu9JlSGgXe6Nlg0w+At5j5jHXBDCOvXRvVg696BA6tJw86/9Ei0n41ySPq+OegyqAYz1oLpIoaW5Q5t1NOQw0o" +
            "J78mZZyORhNNgdkaH6nQsu3NSIqqnCeYB9iTcZ3x5tLKW+p2BU+znohldF3Y3YpOJ8DdDYDV/P3RFe5iQj5NnZTdtmLfzqFN0/S9" +
            "nuEZKFrS4g9qaY3viusi9Uwd214IAvFqdnJosAMJlil1PKmogawxtJEnBQTRC4qP3ZeaVmYpy0jfOl6IaAe9uOEh9dpF719TE5TP" +
            "qCQSuy/3lubp8gUHKQ2LFZSRO8lITEVQqQxH+2xh3wR9TVaH99AfQOSxs+Txpl/xZ8J8hh6aYkIiRRHY2XT2CYvQ21vpCDKlc6PR" +
            "d/UEMV8WlWIZ9HFu9nHajt8VjpTiNAScb9SCjJzfi3hbvbuf5Z//xRvjHVPFKt7ziwjZxdl2K+1t8EIqXJmHMRBF6NGN3mkyQiNp" +
            "mYQ2ibYQ/7+g7EbOsKbzKg271OVR3ddasTgaMG0DQvQAbdPm0A4MAry0RwNTplYz6sAmuquNIOJgcT0GLKTdr61xGB7DPmfn1fJU" +
            "nXVnNamr1zG9A/kZMcgRLO3kF/dgpY8azoo0lxD9ta52trtHdhkbA63pPdV0OIjO16EtPgcrL6nA8srHInSCD9kkdzbMQaroVOqT" +
            "AYYfiD/aPjhlD/Vas0KJ/7IlY9SE0ZoZWU/6j3OaG/79bO8cvk0rcrdAuBv8lnk2T3RDh4QlnFE5PsmrLDWA4mrEqcIfCZiHq5pY" +
            "rZjiS0YAXw9YnYme/Ac4G1lj4abUcUIibipMjx3wjScnO/wUwWhhLIvECAl0+7hZxW2KIqYcDzlRZmvqlfq6vWLlPSnsmH+jnzPX" +
            "8iW5A3PVkOO+uCssXaYE63/r6oodmBPR6NafcOg1x2nJbTx+Y7LDb2f4YXIByt9KWOiwwLMBeWe/tE/GdFQ3adC52Q4wupIl31ri" +
            "eEdr8fJrS8OjUn1gBNdo0EMgagolwiN9tI+zqUFo9viKOXOT+aagI1MOVBSIW3psVrjiTN45WVjMMSUwIwYJKoZIhvcNAQkVMRYE" +
            "FBM0twiZDAkV6W0BEgdULQoeez0FMDEwITAJBgUrDgMCGgUABBSXIAR4nRYw8P76caMARxTt3oJs8wQIO8BGmryVEB4CAggA";

        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string trusted = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "new-certs", "Trust", "88d0bdcb.0");

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public TlsUpdateServer(Func<int, string> xml)
        {
            var certificate = new X509Certificate2(Convert.FromBase64String(Pfx), "x");
            Directory.CreateDirectory(Path.GetDirectoryName(trusted));
            File.WriteAllText(trusted, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (var tls = new SslStream(client.GetStream()))
                {
                    tls.AuthenticateAsServer(certificate);
                    var reader = new StreamReader(tls);
                    while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                    byte[] body = Encoding.UTF8.GetBytes(xml(Port));
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    tls.Write(head, 0, head.Length);
                    tls.Write(body, 0, body.Length);
                }
            });
        }

        public void Dispose()
        {
            listener.Stop();
            File.Delete(trusted);
        }
    }
}
