// Stand-in for the licence server that QXAutotrader's LicenseManagerQX logs in to (appSettings "licenseServer").
// It listens on 127.0.0.1 only and refuses every login and every licence check; it knows no keys and
// keeps no state.
// Start: mono LicenseServer.exe [prefix], default prefix http://127.0.0.1:5080/
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServer
{
    public class LicenseServer
    {
        public const string DefaultPrefix = "http://127.0.0.1:5080/";

        private readonly HttpListener listener = new HttpListener();

        public LicenseServer(string prefix = DefaultPrefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                // Account/LoginExternal answers "ok" on success: anything else is a refused login.
                // License/Check answers {"result":"error"} with the message the program shows.
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string body = path.EndsWith("License/Check", StringComparison.OrdinalIgnoreCase)
                    ? "{\"result\":\"error\",\"Message\":\"The licence server stand-in refuses every licence.\"}"
                    : "refused";

                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "text/plain";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public static void Main(string[] args)
        {
            var server = new LicenseServer(args.Length > 0 ? args[0] : DefaultPrefix);
            server.Start();
            Console.WriteLine("Licence server stand-in listening; it refuses every login. Press Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
