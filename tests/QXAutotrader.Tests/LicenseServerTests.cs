/*
 * Starts a local licence server on a loopback port, points the licence manager's private static
 * server list at it and invokes its private SendData with a login form; the test passes when the
 * answer body is anything other than "ok", and the finally block stops the server even when the
 * request or an assertion throws.
 */
using CyneVex.License;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace QXAutotrader.Tests
{
    public class LicenseServerTests
    {
        [Fact]
        public void TheLicenceServerStandInRefusesTheLogin()
        {
            var server = new LicenseServer.LicenseServer("http://127.0.0.1:5081/");
            server.Start();
            try
            {
                // The licence manager's own request, to the server its settings name
                var flags = BindingFlags.NonPublic | BindingFlags.Static;
                typeof(LicenseManagerQX).GetField("_availableServers", flags).SetValue(null, new List<string> { "http://127.0.0.1:5081/" });
                var login = new Dictionary<string, string> { { "Licence", "KEY" }, { "Email", "user@example.com" }, { "Password", "pw" }, { "InstanseId", "1" } };
                // Invoke returns object, hence the cast; .Result blocks until the response
                // arrives.
                var response = ((Task<HttpResponseMessage>)typeof(LicenseManagerQX).GetMethod("SendData", flags).Invoke(null, new object[] { login, "Account/LoginExternal" })).Result;

                Assert.NotEqual("ok", response.Content.ReadAsStringAsync().Result);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
