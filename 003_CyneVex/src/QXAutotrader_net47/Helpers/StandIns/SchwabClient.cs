// Stand-in for SchwabClient of the outside Schwab broker library (beta, hidden unless enableBetaVersion).
// It keeps the authorization code it is given; it reaches no Schwab server.
using System;

namespace CyneVex.Helpers
{
    public class SchwabClient
    {
        public event EventHandler RefreshTokenExpired;

        public string ClientCode { get; private set; }

        public void SetClientCode(string code)
        {
            ClientCode = code;
        }
    }
}
