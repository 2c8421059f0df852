using System;
using System.Reflection;
using System.Runtime.Serialization;
using CyneVex.Indicators;
using CyneVex.License;

namespace CyneVexLauncher
{
    /// <summary>
    /// Test code for the QXAutotrader task tests: CyneVex started as QXAutotrader starts it (its own Program.Main,
    /// with the command line given here), in a process whose licence gate is opened here, as those tests open it
    /// in theirs. The licence-server stand-in refuses every login, so CyneVex.exe itself stops at its login box.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Static;
            Type manager = typeof(LicenseManagerQX);
            manager.GetField("currentLicenseLevel", any).SetValue(null, LicenseTypes.Quantum);
            manager.GetField("instance", any).SetValue(null, FormatterServices.GetUninitializedObject(manager));
            typeof(CyneVex.Form1).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }
    }
}
