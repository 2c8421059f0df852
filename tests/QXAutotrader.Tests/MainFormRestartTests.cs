using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QXAutotrader.Tests
{
    /// <summary>
    /// QXAutotrader started again once a profile has loaded orders.
    /// </summary>
    public class MainFormRestartTests
    {
        [Fact]
        public void AStartWithSavedLastOrdersOpensTheWindowShowingThem()
        {
            string orders = Path.Combine(Path.GetTempPath(), "Alpha_" + Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(orders, "<p>orders</p>");
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mainConfig.config"),
                JsonConvert.SerializeObject(new List<MainConfig> { new MainConfig { Name = "Config 1", lastGeneratedOrderFile = orders } }));
            object shown = null;
            var thread = new Thread(() =>
            {
                try
                {
                    typeof(MainFormTests).GetMethod("OpenLicenceGate", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                    using (var form = new MainForm())
                    {
                        form.Show();
                        shown = form.Controls.Find("lbLastOrdersFileLoaded", true)[0].Text;
                    }
                }
                catch (Exception ex)
                {
                    shown = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            File.Delete(orders);
            Assert.Equal(Path.GetFileName(orders), shown);
        }
    }
}
