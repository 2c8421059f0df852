// Stand-in for TwsLifecycleHelper of the outside helper library, which restarts TWS and types the login
// into its window (Windows only). Here it only starts the program at the given path.
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace CyneVex.Helpers
{
    public static class TwsLifecycleHelper
    {
        public static Task<bool> RestartAndLoginAsync(string path, string login, string password)
        {
            try
            {
                return Task.FromResult(Process.Start(path) != null);
            }
            catch (Exception ex)
            {
                Log.Instance.AddToLog("TwsLifecycleHelper: " + ex.Message);
                return Task.FromResult(false);
            }
        }
    }
}
